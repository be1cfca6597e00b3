/*
 * Lowers throttle by a PID output computed from the product of the change in wheel slip and the
 * change in per-step speed change. It has no early exits, so the stored history is updated on
 * every call and calls must come in sequence.
 */
using UnityEngine;
/// <summary>
/// Basic algorithm for traction control function that modifies the throttle input according to the wheel slip.
/// </summary>
public class TractionController {
    private float wheelSlipPrevious;
    private float previousAcceleration;
    private float previousSpeed;
    private PIDController slipController;


    public TractionController(float controlPeriod)
    {
        PIDcontrolValues pidValues;
        pidValues.controlPeriod = controlPeriod;
        pidValues.kDerivative = 0;
        pidValues.kIntegral = 0.0001f;
        pidValues.kProportional = 0.5f;
        pidValues.filterDerivative = true;
        pidValues.outputMax = 1;
        pidValues.outputMin = 0;
        slipController = new PIDController(pidValues);
    }

    public float CalculateControlOutput(float pedalPosition, float speed, float wheelSlip)
    {

        float speedChange = speed - previousSpeed;
        float wheelSlipChange = wheelSlip - wheelSlipPrevious;
        float accelerationChange = speedChange - previousAcceleration;

        // Example: slip rising by 0.05 while the speed change drops by 0.4 gives -0.02, whose
        // negative proportional part is cut to 0 by the PID's range of 0 to 1.
        float controlError = wheelSlipChange * accelerationChange;

        float PIDoutput = slipController.CalculateControlOutput(controlError);

        previousSpeed = speed;
        previousAcceleration = speedChange;
        wheelSlipPrevious = wheelSlip;

        float throttleoutput = pedalPosition - PIDoutput;
        Debug.Log("Asetusarvo: " + pedalPosition + " Säädin: " + PIDoutput + " Jarrutus: " + throttleoutput + " Luisto: " + wheelSlip);

        // The pedal request minus the correction is kept between 0 and 1.
        throttleoutput = Mathf.Clamp(throttleoutput, 0, 1);
        return throttleoutput;
    }
}
