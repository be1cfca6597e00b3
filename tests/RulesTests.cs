/*
 * Checks the rules the game rests on, mostly without a scene. These cover owned and attached parts
 * through CarItemsXmlFunctions, settings fallback, the PID, ABS and traction controllers, and
 * gearbox arithmetic. They also cover number and time formatting, and replay save, load and
 * playback. Tests that touch stored data start with Fresh; the controller and format cases build
 * their objects directly and need no game state.
 */
using UnityEngine;
using Xunit;
using static GameTest;

/// <summary>The rules of parts, settings, controllers, formats and replays that the game rests on.</summary>
public class RulesTests
{
    /// <summary>
    /// Quantities add up, and -1 marks an item as unlimited: once it is set, a later add of 1
    /// leaves it at -1. Adding an empty id must not store anything. After Restart only item 5 with
    /// -1 is reloaded, and it shows as owned in its catalogue category.
    /// </summary>
    [Fact]
    public void OwnedQuantitiesAddUpUntilAnItemIsUnlimited()
    {
        Fresh();
        Assert.Equal(0, CarItemsXmlFunctions.GetOwnedItemQty("5"));
        CarItemsXmlFunctions.AddOwnedItem("5");
        CarItemsXmlFunctions.AddOwnedItem("5", 2);
        Assert.Equal(3, CarItemsXmlFunctions.GetOwnedItemQty("5"));
        CarItemsXmlFunctions.AddOwnedItem("5", -1);
        CarItemsXmlFunctions.AddOwnedItem("5");
        Assert.Equal(-1, CarItemsXmlFunctions.GetOwnedItemQty("5"));
        CarItemsXmlFunctions.AddOwnedItem("");

        Restart();
        Assert.Equal(new[] { ("5", -1) }, CarItemsXmlFunctions.OwnedItems.Select(o => (o.ItemId, o.Quantity)));
        Assert.True(CarItemsXmlFunctions.ItemCategories.SelectMany(c => c.Items).Single(i => i.Id == "5").Owned);
    }

    /// <summary>
    /// Ids attached to car 1001 are resolved in stored order against the catalogue, and 99, which
    /// has no catalogue entry, is dropped. Item 1 must conflict with attached item 4 and item 2
    /// with nothing. Car 1002 has no attached parts, so it reports no conflicts.
    /// </summary>
    [Fact]
    public void AttachedPartsResolveAgainstTheCatalogueAndConflictsComeFromAttachedParts()
    {
        Fresh();
        Assert.Empty(CarItemsXmlFunctions.LoadAttachedModifiers(1001));
        Utils.SerializeToXML("/StoredData/Car1001AttachedItems.xml", new List<string> { "4", "99", "3" });
        Assert.Equal(new[] { "4", "3" }, CarItemsXmlFunctions.LoadAttachedModifiers(1001).Select(i => i.Id));
        Assert.Equal(new[] { "4" }, CarItemsXmlFunctions.GetItemConflicts(1001, "1").Select(i => i.Id));
        Assert.Empty(CarItemsXmlFunctions.GetItemConflicts(1001, "2"));
        Assert.Empty(CarItemsXmlFunctions.GetItemConflicts(1002, "1"));
    }

    /// <summary>
    /// With no file, every setting takes its default. With unreadable values, the control method
    /// becomes TiltSteerTouchGas with ControlMethodSet false and sensitivity falls back to 1, while
    /// the valid sound_muted is still read.
    /// </summary>
    [Fact]
    public void SettingsLoadFallsBackForMissingOrBadValues()
    {
        string data = Fresh();
        GameSettings none = UtilsIOS.LoadSettings("/StoredData/Settings.xml");
        Assert.Equal((GameSettings.ControlMethods.KeyboardOrGamepad, false, null, false, 1f),
            (none.ControlMethod, none.ControlMethodSet, none.PlayerOnlineName, none.SoundMuted, none.SteerSensitivity));

        Directory.CreateDirectory(Path.Combine(data, "StoredData"));
        File.WriteAllText(Path.Combine(data, "StoredData", "Settings.xml"),
            "<settings><control_method>x</control_method><steer_sensitivity>fast</steer_sensitivity><sound_muted>true</sound_muted></settings>");
        GameSettings bad = GameSettings.Settings;
        Assert.Equal(GameSettings.ControlMethods.TiltSteerTouchGas, bad.ControlMethod);
        Assert.Equal(1f, bad.SteerSensitivity);
        Assert.True(bad.SoundMuted);
        Assert.False(bad.ControlMethodSet);
    }

    [Fact]
    public void PidAbsAndTractionOutputsStayWithinTheirLimits()
    {
        // With both gains 1 and a period of 0.1, an error of 5 already exceeds outputMax and is
        // clamped to 1.
        var pid = new PIDController(new PIDcontrolValues { kProportional = 1, kIntegral = 1, controlPeriod = 0.1f, outputMin = -1, outputMax = 1 });
        Assert.Equal(1f, pid.CalculateControlOutput(5f));
        for (int i = 0; i < 50; i++) pid.CalculateControlOutput(5f);
        // After 51 errors of 5, an unbounded integral would be 51 x 5 x 0.1 = 25.5. Held at 1, the
        // next error of -1 gives -1 + (1 - 0.1) = -0.1.
        Assert.Equal(-0.1f, pid.CalculateControlOutput(-1f), 4); // integral held at 1, not 25.5
        // reset must clear the integral, so zero error then yields exactly zero.
        pid.reset();
        Assert.Equal(0f, pid.CalculateControlOutput(0f), 4);

        // These cases pass brake request, speed and slip to the ABS controller, in that order. A
        // request above 1 comes back unchanged.
        var abs = new ABSController(0.02f);
        Assert.Equal(0f, abs.CalculateControlOutput(0f, 10f, 0.5f));  // no brake asked
        Assert.Equal(0f, abs.CalculateControlOutput(1f, 0f, 0.5f));   // standing
        Assert.Equal(1.5f, abs.CalculateControlOutput(1.5f, 10f, 0.5f)); // over 1 passes
        Assert.Equal(0f, abs.CalculateControlOutput(1f, 20f, 1f));    // slip jumps while speeding up: released
        Assert.Equal(1f, abs.CalculateControlOutput(1f, 20f, 1f), 3); // steady: full brake

        // For the model-based controller, a request of 0.05 gives 0 and a request with no slip is
        // returned as is. After twenty steps of heavy slip, the output settles at 0.01 rather than
        // zero.
        var model = new ABSModelBasedController(0.02f);
        Assert.Equal(0f, model.CalculateControlOutput(0.05f, 10f, 0.5f, 0.2f));
        Assert.Equal(0.8f, model.CalculateControlOutput(0.8f, 10f, 0f, 0.2f)); // no slip: as asked
        for (int i = 0; i < 20; i++) model.CalculateControlOutput(0.5f, 10f, 0.9f, 0.2f);
        Assert.Equal(0.01f, model.CalculateControlOutput(0.5f, 10f, 0.9f, 0.2f)); // slipping: a slight brake stays

        var traction = new TractionController(0.02f);
        // Full throttle with no speed and no slip passes unchanged.
        Assert.Equal(1f, traction.CalculateControlOutput(1f, 0f, 0f));
        Assert.Equal(0f, traction.CalculateControlOutput(1f, 10f, 1f)); // wheelspin: throttle cut
        Assert.Equal(1f, traction.CalculateControlOutput(2f, 10f, 1f)); // clamped to 1
    }

    [Fact]
    public void GearboxUsesFirstGearRatioForRpmTorqueAndPower()
    {
        // Whatever gear is set, the gear index stays 0 and the default ratio is 3. An axle speed
        // of 500 rpm gives 1500 engine rpm, and 100 Nm gives 300 Nm. Power is 1500 x 100 x 2π /
        // 60, about 15708 W. A one-ratio array of 4 gives 2000 rpm and 400 Nm.
        var box = new BaseGearBox(800f, 6000f);
        box.setAxleRPM(500f);
        box.setGear(2);
        box.setEngineTorque(100f);
        Assert.Equal(1500f, box.getEngineRpm());
        Assert.Equal(300f, box.getDrivetrainTorque());
        Assert.Equal(0, box.getGearIndex());
        Assert.Equal(1500f * 100f * 2f * Mathf.PI / 60f, box.returnCurrentPower(), 1);
        box.setGearArray(new[] { 4f });
        box.setAxleRPM(500f);
        Assert.Equal(2000f, box.getEngineRpm());
        Assert.Equal(400f, box.getDrivetrainTorque());

        // For a three-tap filter fed 3 twice, the expected outputs are 1 and then 5/3.
        var filter = new GenericDiscreteFilter(3);
        Assert.Equal(1f, filter.CalculateOutput(3f));
        Assert.Equal(5f / 3f, filter.CalculateOutput(3f), 5);
    }

    [Fact]
    public void OrdinalSuffixesAndTimeFormats()
    {
        // 11 to 13, 111 and 113 take TH while 101 takes ST, so the teen exception depends on the
        // last two digits only.
        int[] numbers = { 1, 2, 3, 4, 11, 12, 13, 21, 22, 23, 101, 111, 113 };
        Assert.Equal(new[] { "ST", "ND", "RD", "TH", "TH", "TH", "TH", "ST", "ND", "RD", "ST", "TH", "TH" }, numbers.Select(Utils.OrdinalSuffix));
        // 61234 ms is 1 min 1.234 s, shown as 01:01.23. 75.456 s shows .45, so hundredths are cut,
        // not rounded. 3700 s is 1 h 1 min 40 s, but only minutes and seconds appear.
        Assert.Equal("01:01.23", Utils.getFormattedTimeFromMs(61234));
        Assert.Equal("01:15.45", Utils.getFormattedTime(75.456));
        Assert.Equal("01:40.00", Utils.getFormattedTime(3700)); // hours dropped
        Assert.Equal("01:23.25", new TrackResult(83250, 1).ToString());
        Assert.Equal(1234, Utils.SecondsToMs(1.234f));
        Assert.Equal(1.234f, Utils.MsToSeconds(1234));
        // Only the yyyy-MM-dd HH:mm:ss form parses. Any other form gives DateTime.MinValue instead
        // of throwing.
        Assert.Equal(new System.DateTime(2024, 5, 6, 7, 8, 9), Utils.ParseSQLDateTime("2024-05-06 07:08:09"));
        Assert.Equal(System.DateTime.MinValue, Utils.ParseSQLDateTime("06.05.2024"));
    }

    [Fact]
    public void ReplaysKeepTheirPartsAndPlayBackOneValuePerStepHoldingTheLast()
    {
        // A replay is saved and loaded, then played on Track1. Playback must apply one stored
        // value per step and hold the last value when the data runs out.
        Fresh();
        Utils.SerializeToXML("/StoredData/Car1AttachedItems.xml", new List<string> { "5" });
        var replay = new Replay("Track1", 1) { CarModifierIds = { "5" }, SteerValues = { 0.2f, 0.4f, 0.6f }, EngineValues = { 1f, 1f, -1f } };
        Replay loaded = Replay.Load(replay.Save());
        Assert.Equal(("Track1", 1), (loaded.TrackId, loaded.CarId));
        Assert.Equal(new[] { "5" }, loaded.CarModifierIds);
        // Loading a replay file that does not exist returns null.
        Assert.Null(Replay.Load("/StoredData/Replays/none.xml"));

        GameStateManager.Instance.StartTrackWithReplay = loaded;
        CarController car = StartTrack();
        Assert.True(Until(() => car.Recorder.Playing));
        var steer = new List<float>();
        // Four steps over three stored values repeat the last steer value, 0.6.
        for (int i = 0; i < 4; i++)
        {
            Run(1);
            steer.Add(car.steerInput);
        }
        Assert.Equal(new[] { 0.2f, 0.4f, 0.6f, 0.6f }, steer);
        Assert.Equal(-1f, car.motorInput);

        // A new recording must store the parts attached to car 1 when it starts, and one steer
        // value for each of the two steps run.
        car.Recorder.StopReplay();
        car.Recorder.StartRecording("Track1", 1);
        Run(2);
        string path = car.Recorder.StopRecording(true);
        Assert.Equal(new[] { "5" }, Replay.Load(path).CarModifierIds); // the parts attached when recording
        Assert.Equal(2, Replay.Load(path).SteerValues.Count);          // one value per physics step
    }
}
