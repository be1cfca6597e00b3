/*
 * Drives wheel slip toward the given ideal slip by adding a PID correction to the requested brake.
 * The correction is limited to between -1 and 0, so it can only lower the braking.
 */
using UnityEngine;

public class ABSModelBasedController {
    private PIDController slipController;

    public ABSModelBasedController(float controlPeriod) {
        PIDcontrolValues pidValues;
        pidValues.controlPeriod = controlPeriod;
        pidValues.kDerivative = 0;
        pidValues.kIntegral = 4;
        pidValues.kProportional = 0.5f;
        pidValues.filterDerivative = true;
        pidValues.outputMax = 0;
        pidValues.outputMin = -1f;
        slipController = new PIDController(pidValues);
    }

    public float CalculateControlOutput(float askBrake, float speed, float wheelSlip, float idealSlip) {
        // Below a request of 0.1, or at no forward speed, the integral is cleared and no brake is
        // applied.
        if (askBrake <= 0.1 || speed <= 0) {
            slipController.reset();
            return 0;
        }
        if (askBrake > 1) return askBrake;

        float controlError = idealSlip - wheelSlip;
        float PIDoutput = slipController.CalculateControlOutput(controlError);
        float brakeOutput = askBrake;

        // The correction applies only once the wheel slips measurably, and the result never drops
        // below 0.01.
        if (wheelSlip > 0.01) {
            brakeOutput = askBrake + PIDoutput;
        }

        brakeOutput = Mathf.Clamp(brakeOutput, 0.01f, 1);
        return brakeOutput;
    }
}
