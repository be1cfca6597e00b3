/*
 * Simulates anti-roll bars by comparing how far the suspension is extended on the left and right
 * wheels of each axle. It then pushes the two sides of the body in opposite directions in
 * proportion to the difference. FixedUpdate first collects one travel value per corner through
 * getAntiRollTravel, then applies the forces at each wheel position through addAntiRollForceToCar.
 * Wheels with an Undefined position are skipped in both passes.
 */
using UnityEngine;

public class CarAntiRoll : MonoBehaviour {
    Wheel[] wheels;
    public bool useAntiRoll = true;
    public float antiRollForce = 10000.0f;


    void Start() {
        // Get wheels
        wheels = gameObject.GetComponentsInChildren<Wheel>();
    }

    // Forces are applied once per physics step
    void FixedUpdate() {
        if(useAntiRoll) {
            // A wheel off the ground keeps 1.0, counted as fully extended. The second pass gives
            // it no force, since that pass also requires a ground hit.
            float travelL = 1.0f;
            float travelR = 1.0f;
            float travelRL = 1.0f;
            float travelRR = 1.0f;

            foreach(Wheel wheel in wheels) {
                WheelHit hit;
                if(!(wheel.getWheelPosition() == Wheel.WheelPositions.Undefined)) {
                    if(wheel.wheelCollider.GetGroundHit(out hit)) {

                        if(wheel.getWheelPosition() == Wheel.WheelPositions.FrontLeft) {
                            travelL = getAntiRollTravel(wheel, hit);
                        }
                        else if(wheel.getWheelPosition() == Wheel.WheelPositions.FrontRight) {
                            travelR = getAntiRollTravel(wheel, hit);
                        }
                        else if(wheel.getWheelPosition() == Wheel.WheelPositions.RearLeft) {
                            travelRL = getAntiRollTravel(wheel, hit);
                        }
                        else if(wheel.getWheelPosition() == Wheel.WheelPositions.RearRight) {
                            travelRR = getAntiRollTravel(wheel, hit);
                        }
                    }
                }
            }

            // Example: front-left travel 0.2 (more compressed) and front-right 0.6 give (0.2 −
            // 0.6) × 10000 = −4000, so the left corner is pushed up by 4000 and the right corner
            // down by 4000.
            float antiRollFF = (travelL - travelR) * antiRollForce;
            
            float antiRollRL = (travelRL - travelRR) * antiRollForce;
            

            // Apply differential travel
            foreach(Wheel wheel in wheels) {
                WheelHit hit;
                if(!(wheel.getWheelPosition() == Wheel.WheelPositions.Undefined)) {
                    if(wheel.wheelCollider.GetGroundHit(out hit)) {
                        if(wheel.getWheelPosition() == Wheel.WheelPositions.FrontLeft) {
                            addAntiRollForceToCar(wheel, -antiRollFF);
                        }
                        else if(wheel.getWheelPosition() == Wheel.WheelPositions.FrontRight) {
                            addAntiRollForceToCar(wheel, antiRollFF);
                        }
                        else if(wheel.getWheelPosition() == Wheel.WheelPositions.RearLeft) {
                            addAntiRollForceToCar(wheel, -antiRollRL);
                        }
                        else if(wheel.getWheelPosition() == Wheel.WheelPositions.RearRight) {
                            addAntiRollForceToCar(wheel, antiRollRL);
                        }
                    }
                }
            }
        }

    }

    private void addAntiRollForceToCar(Wheel wheel, float force) {
        rigidbody.AddForceAtPosition(wheel.wheelCollider.transform.up * force, wheel.wheelCollider.transform.position);
    }

    /// <summary>
    /// The hit point in the collider's local space has a negated y equal to the drop from wheel
    /// centre to ground. Subtracting the radius and dividing by suspensionDistance maps this to 0
    /// when fully compressed and 1 when fully extended. A zero suspensionDistance returns 0 rather
    /// than dividing by zero.
    /// </summary>
    private float getAntiRollTravel(Wheel wheel, WheelHit hit) {
        if(wheel.wheelCollider.suspensionDistance > 0.0f) {
            return (-wheel.wheelCollider.transform.InverseTransformPoint(hit.point).y - wheel.wheelCollider.radius) / wheel.wheelCollider.suspensionDistance;
        }
        else {
            return 0.0f;
        }
    }
}
