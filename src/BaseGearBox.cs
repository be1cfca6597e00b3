/*
 * Holds a table of gear ratios and converts between axle and engine values. Axle RPM times the
 * current ratio gives engine RPM, and engine torque times the ratio gives drivetrain torque.
 * evaluateValues runs before each ratio lookup and, in this class, sets the gear to the first
 * entry. A subclass can override it to choose the gear.
 */
using UnityEngine;
using System;

public class BaseGearBox {

    protected int gearIndex;

    protected float engineRPM;
    protected float driveTrainRPM;
    protected float engineTorque;
    protected float outputTorque;

    protected float[] gearRatios;

    protected float rpmMinLimit = 150;
    protected float rpmMaxLimit = 3000;

    public BaseGearBox(float minEngineRPM, float maxEngineRPM) {
        this.rpmMaxLimit = maxEngineRPM;
        this.rpmMinLimit = minEngineRPM;
        gearRatios = new float[] { 3.0f, 2f, 1.5f };
    }

    public void setGear(int index) {
        this.gearIndex = index;
    }

    public void setGearArray(float[] ratios) {
        this.gearRatios = ratios;
    }

    /// <summary>
    /// Engine RPM uses the ratio returned after evaluateValues has run, so this call can change
    /// gearIndex.
    /// </summary>
    public void setAxleRPM(float rpm) {
        driveTrainRPM = rpm;
        engineRPM = rpm * getGearRatio();
    }

    public void setEngineTorque(float enginetorque) {
        this.engineTorque = enginetorque;
    }

    public float getDrivetrainTorque() {
        evaluateValues();

        outputTorque = engineTorque * gearRatios[gearIndex];

        return outputTorque;
    }

    public float getGearRatio() {
        evaluateValues();

        return gearRatios[gearIndex];
    }

    public int getGearIndex() {
        return gearIndex;
    }

    public float getEngineRpm() {
        return engineRPM;
    }

    /// <summary>
    /// Torque times angular speed, with RPM turned into radians per second by 2π/60; for example,
    /// 3000 RPM at a torque of 100 gives about 31416.
    /// </summary>
    public float returnCurrentPower() {
        return engineRPM * engineTorque * 2 * (float)Math.PI / 60;
    }

    protected virtual void evaluateValues() {
        float engineAngularSpeed = engineRPM * 2 * (float)Math.PI / 60;
        float enginePower = engineTorque * engineAngularSpeed;

        gearIndex = 0;
    }
}
