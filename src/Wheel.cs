/*
 * Drives one WheelCollider and the mesh that shows it. updateWheel applies steering, brake and
 * motor torque only for the roles ticked on the wheel. Each physics step checks what the wheel
 * touches, sets wheelOffRoad, and switches the friction stiffness between the TrackManager's
 * tarmac and gravel values. Awake fetches the collider, and Start then caches the road mesh, car
 * controller and track manager and applies tarmac friction. After the check, the mesh spins with
 * the collider's rpm and, on steerable wheels, turns to the steer angle.
 */
using UnityEngine;

public class Wheel : MonoBehaviour 
{
    public bool Brakeable;                      //Wheel types
    public bool Steerable;
    public bool Powered;

    /// <summary>
    /// Filled in Awake from the same GameObject and read by every other method, so the object must
    /// carry a WheelCollider.
    /// </summary>
    [HideInInspector] public WheelCollider wheelCollider;
    /// <summary>
    /// True when the ground hit is anything but the road mesh and false on the road; it keeps its
    /// last value while the wheel is airborne.
    /// </summary>
    [HideInInspector] public bool wheelOffRoad;

    private GameObject roadMesh;
    private CarController carController;
    private TrackManager trackManager;

    [System.Serializable]
    public class WheelPositionOnCar
    {
        public bool FrontLeft;
        public bool FrontRight;
        public bool RearLeft;
        public bool RearRight;
    }

    public enum WheelPositions {FrontLeft, FrontRight, RearLeft, RearRight, Undefined};

    /// <summary>
    /// Several flags may be ticked; getWheelPosition reports the first set one in the order
    /// FrontLeft, FrontRight, RearLeft, RearRight.
    /// </summary>
    [SerializeField] private WheelPositionOnCar wheelPosition;         //Where is the wheel located on the car?

    public Transform WheelMesh;

    void Awake()
    {
        wheelCollider = GetComponent<WheelCollider>();
    }

    public WheelPositions getWheelPosition() 
    {
        if (wheelPosition.FrontLeft)
            return WheelPositions.FrontLeft;
        else if (wheelPosition.FrontRight)
            return WheelPositions.FrontRight;
        else if (wheelPosition.RearLeft)
            return WheelPositions.RearLeft;
        else if (wheelPosition.RearRight)
            return WheelPositions.RearRight;

        return WheelPositions.Undefined;
    }

    void Start()
    {
        // Both lookups need a scene object named GeneralScriptsObject carrying a TrackManager;
        // GameObject.Find returns null otherwise and Start throws.
        roadMesh = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().getRoadMesh();
        // The CarController is read from the topmost object of the hierarchy, not from the wheel
        // itself.
        carController = transform.root.GetComponent<CarController>();
        trackManager = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>();

        // Every wheel starts on tarmac friction wherever it spawns; the first ground check
        // corrects it.
        updateFriction(trackManager.OnTarmacSidewayFriction, trackManager.OnTarmacForwardFriction);
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        checkWheelCollision();
        updateMesh();
    }

    void checkWheelCollision() 
    {
        WheelHit hit;

        // No ground hit means the wheel is airborne, so friction and wheelOffRoad stay as they
        // were.
        if (wheelCollider.GetGroundHit(out hit))
        {
            //Check if we are on tarmac or not
            if (hit.collider.gameObject == roadMesh)
            {
                wheelOffRoad = false;
                // Friction is rewritten when either stiffness differs from the target.
                if (wheelCollider.sidewaysFriction.stiffness != trackManager.OnTarmacSidewayFriction ||
                    wheelCollider.forwardFriction.stiffness != trackManager.OnTarmacForwardFriction)
                {
                    updateFriction(trackManager.OnTarmacSidewayFriction, trackManager.OnTarmacForwardFriction);
                }
            }
            else 
            {
                //We are off the road!
                wheelOffRoad = true;
                
                //Check if we are in debug mode to ignore friction off road
                if (!carController.debugFullTractionOutsideTrack)
                {
                    if (wheelCollider.sidewaysFriction.stiffness != trackManager.OnGravelSidewayFriction ||
                        wheelCollider.forwardFriction.stiffness != trackManager.OnGravelForwardFriction)
                    {
                        updateFriction(trackManager.OnGravelSidewayFriction, trackManager.OnGravelForwardFriction);
                    }
                }
            }
        }
    }

    void updateFriction(float sideways, float forward) 
    {         
        // WheelFrictionCurve is a struct returned by value, so a copy is edited and assigned back;
        // this also keeps every other curve setting unchanged.
        WheelFrictionCurve friction = wheelCollider.sidewaysFriction;
        friction.stiffness = sideways;
        wheelCollider.sidewaysFriction = friction;

        WheelFrictionCurve forwardFriction = wheelCollider.forwardFriction;
        forwardFriction.stiffness = forward;
        wheelCollider.forwardFriction = forwardFriction;

        Debug.Log("Changed " + wheelCollider.name + " frictions to " + sideways + "  " + forward);
    }

    void updateMesh() 
    {

        if (Steerable) 
        {
            // Only the local yaw is replaced, and X and Z are kept so the spin added by Rotate
            // below survives.
            Vector3 forwardRotation = WheelMesh.localEulerAngles;
            forwardRotation.y = wheelCollider.steerAngle;
            WheelMesh.localEulerAngles = forwardRotation;
        }

        // rpm times 2π/60 gives radians per second, times deltaTime gives radians this step, and
        // times 360/2π gives degrees, which is rpm*6*deltaTime scaled by 0.3; for example, 600 rpm
        // over a 0.02 s step gives 72° and then 21.6°.
        WheelMesh.Rotate(0f, 0f, wheelCollider.rpm * (2f * Mathf.PI) / 60f * Time.deltaTime * (360f / (2f * Mathf.PI)) * 0.3f);



    }

    /// <summary>
    /// Inputs for roles the wheel lacks are ignored, and the collider keeps its previous steer,
    /// brake or motor value.
    /// </summary>
    public void updateWheel(float steeAngle, float brakeTorque, float motorTorque) 
    {
        if (Steerable)
        {
            wheelCollider.steerAngle = steeAngle;
        }
        
        if (Brakeable) 
        {
            wheelCollider.brakeTorque = brakeTorque;
        }

        if (Powered)
        {
            wheelCollider.motorTorque = motorTorque;
        }
    }
}
