/*
 * Groups an engine's maximum RPM, maximum torque and integer engine type.
 */
using UnityEngine;

public struct EngineValues
{
    public float maxRPM;
    public float maxTorque;
    public int engineType;

}
