/*
 * Drives the overhead camera each physics step. Keys and pinch gestures change its field of view,
 * and input axes or an on-screen joystick translate it. A single-finger drag pans the track
 * camera, and an optional box clamps x and z. Other scripts gate the drag pan through
 * cameraMovementEnabled and read getZoomLevel. The CameraManager and UserInterface are looked up
 * once in Start on the GeneralScriptsObject.
 */
using System;
using UnityEngine;

public class ControllableTopDown : MonoBehaviour {
    public Joystick joystick;
    private bool cameraZoomToFixedTriggered;
    private Vector3 cameraZoomToFixedCenterPoint = Vector3.zero;
    private CameraManager cameraManager;
    private UserInterface userInterface;
    public float minAllowedXDistance = 5f;
    public float minAllowedZDistance = 5f;
    private bool movementEnabled = true;
    private Vector2 startTouchPosition = Vector2.zero;
    private bool touchMoved;
    public int mouseMoveBoundary = 10;
    public int mouseMoveSpeed = 10;
    public float touchMoveSpeed = 0.5f;
    public float joystickMoveSpeed = 1.5f;
    public float maxCameraFOV = 100f;
    public float minCameraFOV = 5f;
    [SerializeField]
    private CameraPositionLimiter cameraPositionLimiter;
    void Start() {
        // Rotation is frozen so physics contacts on the rigidbody cannot tilt the camera.
        rigidbody.freezeRotation = true;
        cameraManager = GameObject.Find("GeneralScriptsObject").GetComponent<CameraManager>();
        userInterface = GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>();
    }

    void FixedUpdate() {         
        // Panning scales with the field of view, so a wider view moves further per pixel: at 60
        // degrees and touchMoveSpeed 0.5, each pixel of drag moves 30 units.
        float singleFingerTouchMoveTranslationMultiplier = camera.fieldOfView * touchMoveSpeed;

        float joystickXAxisValue = Input.GetAxis("Horizontal") * joystickMoveSpeed;
		float joystickYAxisValue = Input.GetAxis("Vertical") * joystickMoveSpeed;
        float joystickZAxisValue = 0f;

        if(Input.GetKey(KeyCode.PageUp)) {
            if(camera.fieldOfView > minCameraFOV) {
                camera.fieldOfView -= 1;
            }
        }else if(Input.GetKey(KeyCode.PageDown)) {
            if(camera.fieldOfView < maxCameraFOV) {
                camera.fieldOfView += 1;
            }
        }

        // While the fixed zoom runs, the field of view eases 10% of the way toward 20 each step,
        // and the position toward the centre point unless that point is zero. Once the view lands
        // between 19 and 21, the flag clears.
        if(cameraZoomToFixedTriggered) {
            if(camera.fieldOfView < 19 || camera.fieldOfView > 21) {
                camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, 20, .1f);

                if(cameraZoomToFixedCenterPoint != Vector3.zero) {
                	transform.position = Vector3.Lerp(transform.position, cameraZoomToFixedCenterPoint, .1f);
                }
            }else {
                cameraZoomToFixedTriggered = false;
            }
        }


        #region Joystick from asset library
        if(joystick != null) {
            // On the listed desktop platforms the joystick is ignored and the Horizontal and
            // Vertical axes read above are kept.
            if(Application.platform != RuntimePlatform.WindowsEditor &&
               Application.platform != RuntimePlatform.WindowsPlayer &&
               Application.platform != RuntimePlatform.LinuxPlayer &&
               Application.platform != RuntimePlatform.OSXEditor &&
               Application.platform != RuntimePlatform.OSXPlayer) {
                joystickXAxisValue = joystick.position.x * joystickMoveSpeed;
                joystickYAxisValue = joystick.position.y * joystickMoveSpeed;
            }
        }
        #endregion

        if(camera != null) {
            transform.Translate(new Vector3(joystickXAxisValue, joystickYAxisValue, joystickZAxisValue));
        }

        #region Move Ground
         
         // A zero start position means no touch is being tracked, so the first step with one
         // finger down records where it began.
         if(startTouchPosition == Vector2.zero && Input.touchCount == 1) {
            startTouchPosition = Input.GetTouch(0).position;
         }
         
         if(Input.touchCount == 1) {
            if(Vector2.Distance(Input.GetTouch(0).position, startTouchPosition) > Utils.TouchMoveThreshold) {
                touchMoved = true;
            }
         }
         
         // Panning begins only after the finger has moved past Utils.TouchMoveThreshold from its
         // start, so a tap does not shift the view.
         if(touchMoved && Input.touchCount == 1) {
             if(Input.GetTouch(0).phase == TouchPhase.Moved) {
                if(movementEnabled && !userInterface.touchingUIControl()) {
                    Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
                    cameraManager.trackCamera.transform.Translate(-touchDeltaPosition.x * singleFingerTouchMoveTranslationMultiplier, -touchDeltaPosition.y * singleFingerTouchMoveTranslationMultiplier, 0);
                }
            } 
         }else if(Input.touchCount >= 2) {
            if(Input.GetTouch(0).phase == TouchPhase.Moved) {
                if(Input.GetTouch(1).phase == TouchPhase.Moved) {
                    float distTouch = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
                    // Subtracting each finger's delta gives its previous position, so touchDelta
                    // is how much the gap between the fingers grew (positive) or shrank.
                    float prevDistTouch = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition)).magnitude;

                    float touchDelta = distTouch - prevDistTouch;

                    if(touchDelta != 0) {
                    // At 60 degrees, spreading the fingers by 10 pixels subtracts 60/100 × 10 = 6,
                    // giving 54 before the clamp.
                    camera.fieldOfView += (-1 * camera.fieldOfView/100) * touchDelta;
                    camera.fieldOfView = Mathf.Clamp(camera.fieldOfView, minCameraFOV, maxCameraFOV);
                }
                }
            }
         }
         
         if (Input.touchCount == 1) {
            if(Input.GetTouch(0).phase == TouchPhase.Ended) {
                // Lifting the finger clears the start position and the moved flag, so the next
                // touch is measured afresh.
                startTouchPosition = Vector2.zero;
                if(touchMoved) {
                    touchMoved = false;
                }
            }
         }
         #endregion
         
        if(cameraPositionLimiter.Limit) {
            transform.position = new Vector3(Mathf.Clamp(transform.position.x, cameraPositionLimiter.MinX, cameraPositionLimiter.MaxX),
                                             transform.position.y,
                                             Mathf.Clamp(transform.position.z, cameraPositionLimiter.MinZ, cameraPositionLimiter.MaxZ));
        }
        
    }

    void OnDrawGizmos() {
    }

    [Serializable]
    public class CameraPositionLimiter {
        public bool Limit;
        public float MinX = -100f;
        public float MinZ = -100f;
        public float MaxX = 100f;
        public float MaxZ = 100f;
    }

    public void cameraMovementEnabled(bool value) {
        movementEnabled = value;
    }

    public float getZoomLevel() {
        // Divides by the width of the allowed range, so with the defaults 47.5 degrees gives 0.5.
        return this.GetComponent<Camera>().fieldOfView / (maxCameraFOV - minCameraFOV);
    }
}
