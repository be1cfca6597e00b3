/*
 * Tracks whether a wheel is on the road and shows or hides its child "Skidmarks" object to match.
 * Awake fetches the WheelCollider and starts wheelOffRoad as true. Start caches the road mesh, car
 * controller, track manager and the skidmark child. Each physics step checks the ground: on the
 * road the flag is false and skidmarks show, on other ground the flag is true and skidmarks hide,
 * and with no hit the flag is false and skidmarks keep their state.
 */
using UnityEngine;

public class WheelHelper : MonoBehaviour 
{
    [HideInInspector] public WheelCollider wheelCollider;
    [HideInInspector] public bool wheelOffRoad;

    private GameObject roadMesh;
    private CarController carController;
    private TrackManager trackManager;

    private GameObject skidmarkObject;

    void Awake()
    {
        wheelCollider = GetComponent<WheelCollider>();
        wheelOffRoad = true;
    }

    void Start()
    {
        roadMesh = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().getRoadMesh();
        carController = transform.root.GetComponent<CarController>();
        trackManager = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>();

        // Start throws if the wheel has no direct child named Skidmarks.
        skidmarkObject = transform.FindChild("Skidmarks").gameObject;
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        checkWheelCollision();
    }

    void checkWheelCollision()
    {
        WheelHit hit;

        if (wheelCollider.GetGroundHit(out hit))
        {
            //Check if we are on tarmac or not
            if (hit.collider.gameObject == roadMesh)
            {
                wheelOffRoad = false;
                // The activeSelf check avoids calling SetActive every step when nothing changes.
                if (!skidmarkObject.activeSelf)
                {
                    skidmarkObject.SetActive(true);
                }
            }
            else
            {
                //We are off the road!
                wheelOffRoad = true;

                if (skidmarkObject.activeSelf)
                {
                    skidmarkObject.SetActive(false);
                }
            }
        }
        else
        {
            // An airborne wheel counts as on the road here, unlike Wheel, which keeps its previous
            // flag.
            wheelOffRoad = false;
        }

    }

}
