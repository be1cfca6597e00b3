/*
 * Switches the scene between a chase camera, a first-person car camera and an overhead track
 * camera. Any camera not assigned in the inspector is looked up by its scene object name.
 * switchCamera chooses between the track view and whichever car view FirstPersonCameraEnabled
 * selects, and switchCarView flips that flag, so both rely on the same shared flag. The active car
 * is fetched from the CarSelector on the GeneralScriptsObject each time the track view is entered
 * or left.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {

    public Camera carCamera;
    public Camera trackCamera;
    public Camera firstPersonCarCamera;
    private string buttonText;

    [HideInInspector] public bool FirstPersonCameraEnabled;
    public bool AllowCarCameraTurning = false;

    void Start() {
        if(trackCamera == null) {
            trackCamera = GameObject.Find("TrackCamera").GetComponent<Camera>();
        }

        if(carCamera == null) {
            carCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        }

        // The first-person camera is switched off here only when it had to be found by name; an
        // inspector-assigned one keeps its own enabled state.
        if(firstPersonCarCamera == null) {
            firstPersonCarCamera = GameObject.Find("FirstPersonCamera").GetComponent<Camera>();
            FirstPersonCameraEnabled = false;
            firstPersonCarCamera.enabled = false;
        }

        // The track camera is always disabled at start, whatever was set in the scene.
        this.trackCamera.enabled = false;
    }

    void Update() {

    }

    public void changeCar(GameObject newCar) {
        carCamera.GetComponent<OrbitCamera>().Target = newCar.transform;
    }

    public void switchCamera(bool car) {
        if(!car) {
            this.carCamera.enabled = false;
            this.trackCamera.enabled = true;

            // Only x and z are copied from the car, so the overhead camera keeps its own height
            // and sits straight above the car.
            Vector3 pos = trackCamera.transform.position;
            Vector3 carPos = GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCar().transform.position;
            pos.x = carPos.x;
            pos.z = carPos.z;
            trackCamera.transform.position = pos;

            GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCarScript().CarBodyContainer.SetActive(false);
            GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCarScript().WheelMeshContainer.SetActive(false);
        }else {
            if(FirstPersonCameraEnabled) {
                carCamera.enabled = false;
                firstPersonCarCamera.enabled = true;
            }else {
                carCamera.enabled = true;
                firstPersonCarCamera.enabled = false;
            }
            trackCamera.enabled = false;
            // The car body and wheel meshes hidden for the track view are shown again whenever a
            // car view is restored.
            GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCarScript().CarBodyContainer.SetActive(true);
            GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCarScript().WheelMeshContainer.SetActive(true);
        }
    }

    public void switchCarView() {
        if(firstPersonCarCamera == null) {
            return;
        }
        FirstPersonCameraEnabled = !FirstPersonCameraEnabled;
        if(FirstPersonCameraEnabled) {
            carCamera.enabled = false;
            firstPersonCarCamera.enabled = true;
        }else {
            carCamera.enabled = true;
            firstPersonCarCamera.enabled = false;
        }

    }

    public Camera getCurrentCarCamera() {
        if(FirstPersonCameraEnabled) {
            return firstPersonCarCamera;
        }else {
            return carCamera;
        }
    }
}
