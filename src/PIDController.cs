/*
 * Discrete PID controller. The integral adds error times controlPeriod and is itself clamped to
 * the output range. The derivative uses either the raw error or the error smoothed by a length-3
 * GenericDiscreteFilter. The weighted sum is clamped again before it is returned. State carries
 * over between calls, so each instance should be fed one signal at its fixed period.
 */
using UnityEngine;

public class PIDController {

    /// <summary>
    /// Nothing here sets this field, so the proportional term uses the raw error.
    /// </summary>
    bool useProportionalFilter = false;
    private bool useDerivativeFilter = true;
    private int filterLength = 3;

    private float Kp = 1;
    private float Ki = 0.001f;
    private float Kd = 0.1f;

    private float controlPeriod = 0.1f;
    private float outputMin = -1;
    private float outputMax = 1;

    private float controlErrorFiltered;
    private float controlError;

    GenericDiscreteFilter filtteri = new GenericDiscreteFilter(3);

    //PID
    float valuePIDpreviousError;
    float valuePIDpreviousErrorFilt;
    float valuePIDintegral;

    public PIDController(PIDcontrolValues values) {
        this.Kp = values.kProportional;
        this.Ki = values.kIntegral;
        this.Kd = values.kDerivative;
        this.useDerivativeFilter = values.filterDerivative;
        this.controlPeriod = values.controlPeriod;
        this.outputMax = values.outputMax;
        this.outputMin = values.outputMin;
    }

    public float CalculateControlOutput(float controlError) {
        controlErrorFiltered = filtteri.CalculateOutput(controlError);

        valuePIDintegral = valuePIDintegral + controlError * controlPeriod;
        // Clamping the integral to the output range limits windup; with a range of 0 to 1, the
        // stored integral never goes above 1.
        valuePIDintegral = Mathf.Clamp(valuePIDintegral, outputMin, outputMax);

        float derivative;
        // The first call differentiates against a previous error of 0.
        if (useDerivativeFilter)
            derivative = (controlErrorFiltered - valuePIDpreviousErrorFilt) / controlPeriod;
        else
            derivative = (controlError - valuePIDpreviousError) / controlPeriod;

        valuePIDpreviousError = controlError;
        valuePIDpreviousErrorFilt = controlErrorFiltered;

        if (useProportionalFilter) {
            controlError = controlErrorFiltered;
        }

        float output = Kp * controlError + Ki * valuePIDintegral + Kd * derivative;
        output = Mathf.Clamp(output, outputMin, outputMax);

        return output;
    }

    /// <summary>
    /// Only the integral is cleared; the previous errors and the filter state remain for the next
    /// derivative.
    /// </summary>
    public void reset() {
        valuePIDintegral = 0;
    }
}
