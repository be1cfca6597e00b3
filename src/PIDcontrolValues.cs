using UnityEngine;

/// <summary>
/// PID control values that describe a PID controller.
/// </summary>
public struct PIDcontrolValues
{
    /// <summary>
    /// Gains and limits for one PID controller; outputMin and outputMax bound its output.
    /// </summary>
    public float kProportional;
    public float kDerivative;
    public float kIntegral;
    public bool filterDerivative;
    public float controlPeriod;
    public float outputMin;
    public float outputMax;

}
