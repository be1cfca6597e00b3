/*
 * Turns input into per-wheel steer, brake and motor values for one car. Start finds TrackManager,
 * UserInterface and CarRecorder on GeneralScriptsObject and picks the parts to apply: the car's
 * attached modifiers, or the ids a replay was recorded with. It scales engine and brake torque
 * from those parts, adds ABS if one asks for it, and puts the car at the start. Update writes
 * steerInput and motorInput unless InputEnabled is off; FixedUpdate reads them, splits them into
 * brake and throttle, runs the gearbox and drives each Wheel. RaceFinished sets stopped until
 * resetCarPosition clears it, and CarInfo must be set before Start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reads the player's input (a replay's CarRecorder sets it instead), turns it into steer angle,
/// brake torque and motor torque for each Wheel, and keeps the off-road time and lap distance.
/// </summary>
public class CarController : MonoBehaviour
{
    public float MaxSteerAngle = 30f;
    public float MaxBrakeTorque = 1500f;
    public float MinEngineRPM = 800f;
    public float TiltSteerFactor = 2f;
    public float OffTrackDrag = 1f;
    public EngineValues Engine = new EngineValues { maxRPM = 6000f, maxTorque = 250f };

    public GameObject CarBodyContainer;
    public GameObject WheelMeshContainer;

    // -1..1; CarRecorder records and replays steerInput and motorInput
    [HideInInspector] public float steerInput;
    [HideInInspector] public float motorInput;
    // -1..0, negative while braking
    [HideInInspector] public float brakeInput;
    [HideInInspector] public bool InputEnabled = true;
    [HideInInspector] public CarRecorder Recorder;
    [HideInInspector] public Car CarInfo;
    [HideInInspector] public bool startedDriving;
    [HideInInspector] public float OutOfTrackTimer;
    [HideInInspector] public float LastLapDistanceDriven;
    [HideInInspector] public bool debugFullTractionOutsideTrack;
    [HideInInspector] public bool debugDontStopCarOutsideTrack;
    [HideInInspector] public bool carDebugVisible;

    private Wheel[] wheels;
    private BaseGearBox gearBox;
    private ABSController abs;
    private TrackManager trackManager;
    private UserInterface ui;
    private Replay startReplay;
    private float steerSensitivity = 1f;
    private float normalDrag;
    private bool stopped;
    private bool lapWasStarted;
    private bool brakeArmed;

    void Awake()
    {
        // Taken before CarRecorder's Start clears it, so a replay drives with the parts it was recorded with.
        startReplay = GameStateManager.Instance.StartTrackWithReplay;
    }

    void Start()
    {
        // GeneralScriptsObject must already exist by that name with these components, since Start
        // reads them at once.
        GameObject general = GameObject.Find("GeneralScriptsObject");
        trackManager = general.GetComponent<TrackManager>();
        ui = general.GetComponent<UserInterface>();
        Recorder = general.GetComponent<CarRecorder>();
        wheels = GetComponentsInChildren<Wheel>();
        // Kept so FixedUpdate can restore the normal drag when the car is back on the road.
        normalDrag = rigidbody.drag;

        // With a replay, the parts are every item in any category whose Id the replay lists, and
        // the car's current attachments are ignored.
        List<CarModifierItem> parts = startReplay == null ? CarItemsXmlFunctions.LoadAttachedModifiers(CarInfo.IdToUse) :
            CarItemsXmlFunctions.ItemCategories.SelectMany(c => c.Items).Where(i => startReplay.CarModifierIds.Contains(i.Id)).ToList();

        // The engine booster changes horsepower as the car select shows it; torque grows by the same ratio.
        float horsepower = modified(CarInfo.UIHorsepower, parts, CarModifierItem.ModifierTypes.EnginePower);
        // Example: UIHorsepower 100 and a booster giving 120 scale maxTorque from 250 to 300. When
        // horsepower is unchanged, the torque is left as set.
        if (horsepower != CarInfo.UIHorsepower)
            Engine.maxTorque *= horsepower / CarInfo.UIHorsepower;
        MaxBrakeTorque = modified(MaxBrakeTorque, parts, CarModifierItem.ModifierTypes.BrakePower);
        // Any modifier targeting ABSModule enables ABS, whatever its effect type or value. The
        // controller is built with the fixed step it will run at.
        if (parts.Any(p => p.Modifiers.Any(m => m.Target == CarModifierItem.ModifierTypes.ABSModule)))
            abs = new ABSController(Time.fixedDeltaTime);

        gearBox = new BaseGearBox(MinEngineRPM, Engine.maxRPM);
        LoadSettings();
        // Must come after trackManager is assigned, because it reads the start pose from it.
        resetCarPosition();
    }

    /// <summary>
    /// Applies every matching modifier of every part in list order: Add adds, Multiply multiplies,
    /// and any other effect type replaces the value. Order matters: 1500 with Add 300 then Multiply
    /// 1.1 gives 1980, while the reverse gives 1950. With no match the value comes back unchanged.
    /// </summary>
    float modified(float value, List<CarModifierItem> parts, CarModifierItem.ModifierTypes target)
    {
        foreach (CarModifierValue m in parts.SelectMany(p => p.Modifiers).Where(m => m.Target == target))
        {
            if (m.EffectType == CarModifierValue.EffectTypes.Add)
                value += m.Value;
            else if (m.EffectType == CarModifierValue.EffectTypes.Multiply)
                value *= m.Value;
            else
                value = m.Value;
        }
        return value;
    }

    void Update()
    {
        if (InputEnabled)
        {
            // Both inputs are cleared each frame so a released control reads as zero. With
            // InputEnabled off, the values are left to their other writer and kept between frames.
            steerInput = 0f;
            motorInput = 0f;
            // No driving input in track view or after the lap ended
            if (!stopped && ui.DrivingUI)
                readInput();
        }

        // Recording starts with the first throttle at the start position, so a replay drives the same lap.
        if (!startedDriving && motorInput != 0f)
        {
            startedDriving = true;
            // Any nonzero motorInput counts, reverse included. No recording starts while the
            // recorder is playing back.
            if (Recorder != null && !Recorder.Playing)
                Recorder.StartRecording(Application.loadedLevelName, CarInfo.IdToUse);
        }
    }

    void readInput()
    {
        GameSettings.ControlMethods cm = GameSettings.Settings.ControlMethod;
        float steer = Input.GetAxis("Horizontal");
        float motor = Input.GetAxis("Vertical");

        // Keyboard, gamepad and steering wheel use the two axes as read. Every other method needs
        // an active on-screen control and reads zero without one.
        if (cm == GameSettings.ControlMethods.KeyboardOrGamepad || cm == GameSettings.ControlMethods.SteeringWheel)
        {
        }
        else if (ui.activeOnScreenControl == null)
        {
            steer = 0f;
            motor = 0f;
        }
        else if (cm == GameSettings.ControlMethods.ScreenHalvesSteering)
        {
            // Full throttle once started; the first tap starts, later touches brake.
            bool brake = onScreenButton("Brake");
            steer = (onScreenButton("Right") ? 1f : 0f) - (onScreenButton("Left") ? 1f : 0f);
            // brakeArmed stays false until driving has started and turns true only once Brake is
            // up, so the tap that starts the car keeps full throttle even while held. Trace: the
            // first tap gives motor 1, releasing it arms the brake, and the next press gives -1.
            brakeArmed = startedDriving && (brakeArmed || !brake);
            motor = brake && brakeArmed ? -1f : (startedDriving || brake ? 1f : 0f);
        }
        else
        {
            // Tilt steering scales the sideways acceleration, e.g. 0.3 × TiltSteerFactor 2 = 0.6,
            // before sensitivity is applied.
            steer = cm == GameSettings.ControlMethods.TiltSteerTouchGas ? Input.acceleration.x * TiltSteerFactor : onScreenInput("Steer").InputValueX;
            motor = onScreenInput("Gas").InputValueY;
        }

        // Sensitivity is applied before clamping, so with sensitivity 5 a steer of 0.3 gives 1.5,
        // which clamps to full lock 1.
        steerInput = Mathf.Clamp(steer * steerSensitivity, -1f, 1f);
        motorInput = Mathf.Clamp(motor, -1f, 1f);
    }

    InputScript onScreenInput(string name)
    {
        // First throws if the active control has no InputScript child with that name, and
        // onScreenButton does the same for InputButton. Every touch layout must therefore provide
        // the names used above.
        return ui.activeOnScreenControl.GetComponentsInChildren<InputScript>().First(s => s.name == name);
    }

    bool onScreenButton(string name)
    {
        return ui.activeOnScreenControl.GetComponentsInChildren<InputButton>().First(b => b.name == name).Pressed;
    }

    void FixedUpdate()
    {
        float speed = getCarSpeed();
        // Negative input brakes while moving forward and reverses once (nearly) stopped.
        bool reversing = motorInput < 0f && Vector3.Dot(rigidbody.velocity, transform.forward) < 1f;
        // After RaceFinished, full brake is held whatever the input.
        brakeInput = stopped ? -1f : (motorInput < 0f && !reversing ? motorInput : 0f);
        float throttle = brakeInput < 0f ? 0f : motorInput;

        Wheel[] powered = wheels.Where(w => w.Powered).ToArray();
        // The gearbox sees the absolute mean rpm of the powered wheels. Average throws on an empty
        // set, so the car needs at least one powered Wheel.
        gearBox.setAxleRPM(Mathf.Abs(powered.Average(w => w.wheelCollider.rpm)));
        // Engine torque is cut while the engine is at or above maxRPM.
        gearBox.setEngineTorque(gearBox.getEngineRpm() < Engine.maxRPM ? Engine.maxTorque * throttle : 0f);
        // The drivetrain torque is shared equally among the powered wheels.
        float motorTorque = gearBox.getDrivetrainTorque() / powered.Length;

        float brake = Mathf.Abs(brakeInput);
        // ABS adjusts the requested brake from the speed and from the largest forward slip of any
        // wheel.
        if (abs != null)
            brake = abs.CalculateControlOutput(brake, speed, wheels.Max(w => wheelSlip(w)));

        foreach (Wheel wheel in wheels)
            wheel.updateWheel(steerInput * MaxSteerAngle, brake * MaxBrakeTorque, motorTorque);

        // The car counts as off-road only when every wheel is off. One wheel back on the road
        // zeroes the timer and restores normalDrag.
        bool offRoad = wheels.All(w => w.wheelOffRoad);
        OutOfTrackTimer = offRoad ? OutOfTrackTimer + Time.deltaTime : 0f;
        rigidbody.drag = offRoad && !debugDontStopCarOutsideTrack ? OffTrackDrag : normalDrag;

        // The distance restarts on the step where LapStarted turns true, then adds speed × step
        // each step. For example, 20 m/s over 0.02 s adds 0.4 m. The total is kept after the lap
        // ends.
        if (trackManager.LapStarted && !lapWasStarted)
            LastLapDistanceDriven = 0f;
        if (trackManager.LapStarted)
            LastLapDistanceDriven += speed * Time.deltaTime;
        lapWasStarted = trackManager.LapStarted;
    }

    float wheelSlip(Wheel wheel)
    {
        WheelHit hit;
        // A wheel without ground contact counts as zero slip.
        return wheel.wheelCollider.GetGroundHit(out hit) ? Mathf.Abs(hit.forwardSlip) : 0f;
    }

    //Speed in m/s
    public float getCarSpeed()
    {
        // Uses the magnitude of the whole velocity, so sideways and vertical motion count as well.
        return rigidbody.velocity.magnitude;
    }

    public void resetCarPosition()
    {
        // Puts the car back on the start pose at rest and clears stopped and startedDriving. Input
        // then resumes, and the next throttle starts a new recording. LastLapDistanceDriven is
        // left as it was.
        transform.position = trackManager.getCarStartPosition();
        transform.rotation = trackManager.getCarStartRotation();
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        steerInput = 0f;
        motorInput = 0f;
        brakeInput = 0f;
        startedDriving = false;
        stopped = false;
        OutOfTrackTimer = 0f;
    }

    public void LoadSettings()
    {
        steerSensitivity = GameSettings.Settings.SteerSensitivity;
        // Muting sets the global listener volume, so it silences every sound, not only this car.
        AudioListener.volume = GameSettings.Settings.SoundMuted ? 0f : 1f;
    }

    /// <summary>
    /// The lap is over (recorded lap or replay): input stops and the car brakes until it is reset.
    /// </summary>
    public void RaceFinished(TrackManager.RaceStates state)
    {
        Debug.Log("Car stopped, race state " + state);
        // From here on Update reads no input and FixedUpdate applies full brake until
        // resetCarPosition.
        stopped = true;
        steerInput = 0f;
        motorInput = 0f;
    }

    void OnGUI()
    {
        if (carDebugVisible)
        {
            // Multiplying m/s by 3.6 gives km/h, so 25 m/s shows as 90.
            GUI.Label(new Rect(10, 200, 300, 100), "Speed " + (getCarSpeed() * 3.6f).ToString("0") + " km/h  RPM " + gearBox.getEngineRpm().ToString("0") +
                "\nSteer " + steerInput + "  Motor " + motorInput + "  Brake " + brakeInput + (abs != null ? "  ABS" : "") +
                "\nOff track " + OutOfTrackTimer.ToString("0.0") + " s  Lap distance " + LastLapDistanceDriven.ToString("0") + " m");
        }
    }
}
