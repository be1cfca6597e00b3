/*
 * Adjusts a requested brake level once per control step. It multiplies the change in wheel slip by
 * the change in per-step speed change and feeds the product to a PID controller. The PID output,
 * kept between 0 and 1, is subtracted from the request. Speed, speed change and slip from the
 * previous call are kept in fields, so calls must come in sequence, one per control period.
 */
using UnityEngine;
/// <summary>
/// Basic algorithm for ABS function that modifies the brake input according to the wheel slip.
/// </summary>
public class ABSController {
    private float wheelSlipPrevious;
    private float previousAcceleration;
    private float previousSpeed;
    private PIDController slipController;

    public ABSController(float controlPeriod)
    {
        PIDcontrolValues pidValues;
        pidValues.controlPeriod = controlPeriod;
        pidValues.kDerivative = 0;
        pidValues.kIntegral = 0.000001f;
        pidValues.kProportional = 0.5f;
        pidValues.filterDerivative = true;
        pidValues.outputMax = 1f;
        pidValues.outputMin = 0;
        slipController = new PIDController(pidValues);
    }

    public float CalculateControlOutput(float askBrake, float speed, float wheelSlip)
    {
        // A zero request or no forward speed gives no braking and leaves the stored history
        // untouched, and a request above 1 is passed through unchanged.
        if (askBrake <= 0 || speed <= 0) return 0;
        if (askBrake > 1) return askBrake;

        float speedChange = speed - previousSpeed;
        float wheelSlipChange = wheelSlip - wheelSlipPrevious;
        float accelerationChange = speedChange - previousAcceleration;

        // Example: slip rising by 0.1 while the speed change falls by 0.2 gives an error of -0.02.
        float controlError = wheelSlipChange * accelerationChange;

        float PIDoutput = slipController.CalculateControlOutput(controlError);
        
        previousSpeed = speed;
        previousAcceleration = speedChange;
        wheelSlipPrevious = wheelSlip;

        float brakeOutput = askBrake - PIDoutput;

        if(wheelSlip > 0)
        Debug.Log("Asetusarvo: " + askBrake + " Säädin: " + PIDoutput + " Jarrutus: "+ brakeOutput + " Luisto: " + wheelSlip);

        brakeOutput = Mathf.Clamp(brakeOutput, 0, 1);
        return brakeOutput;
    }
}
