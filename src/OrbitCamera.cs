/*
 * Orbits the camera around Target at a fixed distance in LateUpdate. Yaw follows the target's
 * heading plus a turn offset accumulated from horizontal drags. Pitch comes from vertical drags,
 * clamped between yMinLimit and yMaxLimit.
 */
using UnityEngine;

public class OrbitCamera : MonoBehaviour {

    public Transform Target;
    public float Distance = 5.0f;
    public float xSpeed = 250f;
    public float ySpeed = 120f;

    public float yMinLimit = 0f;
    public float yMaxLimit = 80f;

    private float x;
    private float y;

    private float xTurnOffset;

    public float xInitialPosition = 25;
    public float yInitialPosition = 270;

    public float cameraSmoothing = 1.2f;

    void Awake() {
        Vector3 e = transform.eulerAngles;
        x = e.x;
        y = e.y;

        if(GetComponent<Rigidbody>() != null) {
        }
    }

    void Start() {
        // Start replaces the angles read in Awake: pitch y takes xInitialPosition and yaw x takes
        // yInitialPosition.
        y = xInitialPosition;
        x = yInitialPosition;
    }

    void LateUpdate() {
        if(Target != null) {
            
            float touchx = 0f;
            
            if(Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved && !GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>().touchingUIControl() && GameObject.Find("GeneralScriptsObject").GetComponent<CameraManager>().AllowCarCameraTurning) {
                touchx += Input.GetTouch(0).deltaPosition.x * xSpeed * 0.02f;
                y -= Input.GetTouch(0).deltaPosition.y * ySpeed * 0.02f;

                xTurnOffset += touchx;

                x = Target.eulerAngles.y + xTurnOffset;

                Debug.Log(Input.GetTouch(0).deltaPosition.x);
            }else {   
                float desiredAngle = Target.eulerAngles.y + xTurnOffset;
                // Without a drag, yaw eases toward the target's heading plus the offset at
                // cameraSmoothing × deltaTime per frame, so the camera swings in behind a turning
                // target.
                x = Mathf.LerpAngle(x, desiredAngle, cameraSmoothing * Time.deltaTime);
            }
            
            y = ClampAngle(y, yMinLimit, yMaxLimit);
                
            Quaternion rotation = Quaternion.Euler(y, x, 0);

            
            // At pitch 0 and yaw 0 this places the camera at the target plus (0, 0, −Distance),
            // looking along its own forward toward the target.
            Vector3 position = rotation * new Vector3(0f, 0f, -Distance) + Target.position;
            
            transform.rotation = rotation;
            transform.position = position;
        }
    }

    float ClampAngle(float angle, float min, float max) {
        if(angle < -360f)
            angle += 360f;
        if(angle > 360f)
            angle -= 360f;
        return Mathf.Clamp(angle, min, max);
    }
}
