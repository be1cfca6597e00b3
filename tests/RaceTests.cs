/*
 * Runs end-to-end xUnit scenarios against the game through the GameTest helpers. Each test calls
 * Fresh to start from empty stored data, and usually StartTrack to load a track and get the car.
 * It then sets axes, mouse and taps, advances the simulation with Run, Seconds or Until, and
 * asserts on wheel colliders, stored results, files and UI text found by name. Most tests share
 * the flow StartTrack then DriveLap(1, 2, 3), which completes a valid lap, and their later
 * assertions depend on that lap having been saved. Tests that reach the online leaderboard hold a
 * Leaderboard in a using declaration, so it is disposed when the test ends.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static GameTest;

/// <summary>Driving, lap timing, leaderboard, track view, replay and the helpers.</summary>
public class RaceTests
{
    /// <summary>
    /// Looks up a wheel collider by name under the active car's WheelColliders child, so it only
    /// works after StartTrack has spawned the car.
    /// </summary>
    static WheelCollider Wheel(string name) => ActiveCar.transform.FindChild("WheelColliders").FindChild(name).GetComponent<WheelCollider>();

    /// <summary>
    /// Item 2 is stored as attached to car 1001 and PlayWithTweakedCar is set before the track
    /// loads, so the car is built with that part. Full throttle and full left steer held for two
    /// steps must reach only the front wheels' steer angle and only the rear wheels' motor torque.
    /// </summary>
    [Fact]
    public void InputReachesTheWheelsWithTheTunedCarsParts()
    {
        Fresh();
        Utils.SerializeToXML("/StoredData/Car1001AttachedItems.xml", new List<string> { "2" }); // brake booster
        GameStateManager.Instance.PlayWithTweakedCar = true;
        CarController car = StartTrack();
        Input.SetAxis("Vertical", 1f);
        Input.SetAxis("Horizontal", -1f);
        Run(2);
        // Steer input -1 is expected to give -30, the full left lock, and the rear wheels do not
        // steer.
        Assert.Equal(-30f, Wheel("WheelFL").steerAngle);
        Assert.Equal(0f, Wheel("WheelRL").steerAngle);
        Assert.Equal(375f, Wheel("WheelRL").motorTorque); // 250 Nm x first gear 3 over two driven wheels
        Assert.Equal(0f, Wheel("WheelFL").motorTorque);

        // Giving the car forward speed first makes the negative Vertical axis count as braking
        // rather than reverse. With the attached item, the expected front brake torque is 1500
        // times 1.3, and the motor torque drops to 0.
        car.rigidbody.velocity = car.transform.forward * 20f;
        Input.SetAxis("Vertical", -1f);
        Run(2);
        Assert.Equal(-1f, car.brakeInput);
        Assert.Equal(1500f * 1.3f, Wheel("WheelFL").brakeTorque, 2);
        Assert.Equal(0f, Wheel("WheelRL").motorTorque);
        // 20 m/s is 20 x 3.6 = 72 km/h, which is the value the speed readout is expected to show.
        Assert.Equal("72", Text("TextSpeed"));
    }

    /// <summary>
    /// One complete lap must leave the race Completed and store a result for car 1 whose time
    /// equals LastLapTime. It must also write the replay file under the persistent data path and
    /// store sector results 0 to 3.
    /// </summary>
    [Fact]
    public void AFullLapIsSavedWithSectorTimesAndReplayAndRanked()
    {
        Fresh();
        StartTrack();
        DriveLap(1, 2, 3);
        TrackManager tm = General.GetComponent<TrackManager>();
        Assert.Equal(TrackManager.RaceStates.Completed, tm.RaceState);
        TrackResult lap = TrackInfoFunctions.AllTracks[0].GetBestResult(1);
        Assert.Equal(tm.LastLapTime, lap.ResultTime);
        Assert.True(File.Exists(EngineHost.PersistentDataPath + lap.ReplayPath));
        // Sorting by id makes the comparison independent of the order in which sectors are stored.
        List<SectorResult> sectors = TrackInfoFunctions.AllTracks[0].getSectorResults(1).OrderBy(s => s.SectorId).ToList();
        Assert.Equal(new[] { 0, 1, 2, 3 }, sectors.Select(s => s.SectorId));
        Assert.All(sectors, s => Assert.True(s.SectorTime > 0));
        // An exact match with no tolerance is expected: the four sector times must add up to the
        // lap's milliseconds.
        Assert.Equal(tm.LastLapTime, sectors.Sum(s => s.SectorTime));
        Assert.Equal(Utils.getFormattedTimeFromMs(tm.LastLapTime), Text("TextCompletedTime"));
        // After Fresh no other result exists, so this lap ranks first.
        Assert.Equal("YOU RANKED 1ST", Text("TextYouRanked"));
    }

    /// <summary>
    /// Every wheel is put on the terrain collider, off the road. The reset button is expected only
    /// after two seconds off track: at 1.9 s the menu bar still has three buttons, and after 2.1 s
    /// a fourth exists at index 3.
    /// </summary>
    [Fact]
    public void OffTrackResetButtonAfterTwoSecondsAndPauseMenu()
    {
        Fresh();
        CarController car = StartTrack();
        Collider terrain = Find("Terrain").GetComponent<Collider>();
        foreach (WheelCollider wc in car.GetComponentsInChildren<WheelCollider>())
            wc.SetGroundHit(true, new WheelHit { collider = terrain });
        // Moving the car away from the start makes the reset to CarStartPosition observable.
        car.transform.position = Vector3.zero;
        Seconds(1.9f);
        Assert.Equal(3, EngineHost.LastGuiButtons.Count); // menu bar: menu, reset, track view
        Seconds(0.2f);
        TapGuiButton(3); // the off-track reset button
        Assert.Equal(Find("CarStartPosition").transform.position, car.transform.position);

        // The pause menu freezes the game with timeScale 0, and closing it by button must restore
        // 1.
        TapEscape();
        Assert.NotNull(Find("PauseMenuObject"));
        Assert.Equal(0f, Time.timeScale);
        Click("ButtonClose");
        Assert.Null(Find("PauseMenuObject"));
        Assert.Equal(1f, Time.timeScale);
        TapEscape();
        TapEscape(); // Escape closes it too
        Assert.NotNull(Find("CarDashboard"));

        // Leaving for track select from the pause menu must also set timeScale back to 1, or the
        // menu scene would start frozen.
        TapEscape();
        Click("ButtonSettings");
        Click("ButtonOk"); // the in-race settings close themselves
        Assert.Null(Find("SettingsMenuObject"));
        Click("ButtonTrackSelect");
        Assert.Equal("MenuTrackSelect", Level);
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>
    /// Forty results p1 to p40 with times 1 to 40 are seeded, so the driven lap is slower than all
    /// of them and ranks 41st. With 25 rows a page, rank 41 falls on page 1 (ranks 26 to 50), which
    /// holds 16 rows: p26 to p40 plus bob.
    /// </summary>
    [Fact]
    public void SentLapIsRankedInTheOnlineTableWhichPagesBothWays()
    {
        Fresh();
        using var board = new Leaderboard();
        for (int i = 1; i <= 40; i++)
            board.Send($"<result track=\"1\" car=\"1\" name=\"p{i}\" time=\"{i}\"/>");
        StartTrack();
        DriveLap(1, 2, 3);
        Find("InputName").GetComponent<InputField>().text = "bob";
        Click("ButtonSendResult");
        // Until advances frames until the condition holds or gives up. The send panel closing is
        // the sign that the reply arrived.
        Assert.True(Until(() => Find("SendResultPanel") == null), "no reply to the sent lap");

        Click("ButtonGlobalScores");
        Assert.True(Until(() => Text("TextYouRanked") == "YOU RANKED 41ST"), "not ranked");
        Assert.Equal(16, Object.FindObjectsOfType<ResultListItem>().Length); // page 1 of 25 a page
        ScrollRect list = Find("OnlineResultsList").GetComponent<ScrollRect>();
        // Scrolling to the top must load page 0 and insert it above the existing rows, bringing
        // the list to 41 with P1 first and BOB last. Names come back upper-cased.
        list.verticalNormalizedPosition = 1f;
        Assert.True(Until(() => list.content.childCount == 41), "page 0 not added above");
        Assert.Equal("P1", list.content.GetChild(0).FindChild("TextPlayerName").GetComponent<Text>().text);
        Assert.Equal("BOB", list.content.GetChild(40).FindChild("TextPlayerName").GetComponent<Text>().text);
    }

    /// <summary>
    /// A lap is driven against an online best by ann, whose sector 0 took 123. The top-down track
    /// camera is then opened and its overlays are checked.
    /// </summary>
    [Fact]
    public void TrackViewShowsCheckpointTimesSectorColoursAndSectorInfo()
    {
        Fresh();
        using var board = new Leaderboard();
        board.Send("<result track=\"1\" car=\"1\" name=\"ann\" time=\"900\"><sector id=\"0\" time=\"123\"/></result>");
        StartTrack();
        DriveLap(1, 2, 3);
        TrackManager tm = General.GetComponent<TrackManager>();
        Click("ButtonViewTrack");
        Camera top = General.GetComponent<CameraManager>().trackCamera;
        Assert.True(top.enabled);
        // Each checkpoint's visit time must appear, formatted, in the same order under
        // CheckpointTimes.
        Assert.Equal(tm.getCheckpoints().Select(c => Utils.getFormattedTimeFromMs(c.CheckpointVisitTime)),
            Find("CheckpointTimes").GetComponentsInChildren<TextMesh>().Select(t => t.text));
        Assert.Equal(Utils.getFormattedTimeFromMs(tm.LastLapTime), Find("TotalTime").GetComponentInChildren<TextMesh>().text);
        Assert.All(General.GetComponent<LapInfoViewer>().GetSectors(), s => Assert.Equal(Color.green, s.CurrentColor)); // as fast as the best
        // The road mesh's vertex colours are checked as well as the sector objects.
        Assert.Equal(Color.green, Find("Road").GetComponent<MeshFilter>().mesh.colors[41]);
        // Online sector bests arrive while frames run, so the sector panel check waits until at
        // least one has been stored.
        Assert.True(Until(() => TrackInfoFunctions.ActiveTrack.TrackBestSectorResults.Count > 0), "no online sector times");

        // A press and release over the road at 45 degrees on the ring selects sector 1. The panel
        // then shows the online 123 ms as 00:00.12.
        Input.SetMousePosition(top.WorldToScreenPoint(Scenes.OnRing(45f))); // road between start line and checkpoint 1
        Input.SetMouseButton(0, true);
        Run(1);
        Input.SetMouseButton(0, false);
        Run(1);
        Transform panel = Find("SectorInfoPanel").transform;
        Assert.Equal("SECTOR 1 INFO", panel.FindChild("TextTitle").GetComponent<Text>().text);
        Assert.Equal("00:00.12", panel.FindChild("TextSectorGlobalValue").GetComponent<Text>().text);
        // A sector that begins at the track's start line is expected to start at road vertex 0.
        Assert.Equal(0, new TrackSector { StartIsTrackStartLine = true, SectorEndCheckpoint = Find("Checkpoint1") }.GetSectorStartAndEndVetrexIndices()[0]);

        // Holding Horizontal at 1 for two steps must pan the camera 3 units along x.
        float x = top.transform.position.x;
        Input.SetAxis("Horizontal", 1f); // keys pan the view
        Run(2);
        Assert.Equal(x + 3f, top.transform.position.x, 3);
    }

    /// <summary>
    /// A lap is recorded with half right steer and full throttle, then replayed from the results
    /// menu. The car comes up with InputEnabled false, so once the recorder plays, steer and motor
    /// come from the recording and not from the Vertical -1 set afterwards.
    /// </summary>
    [Fact]
    public void ReplayDrivesTheRecordedLapWithInputOffAndSavesNoResult()
    {
        Fresh();
        StartTrack();
        Input.SetAxis("Horizontal", 0.5f);
        DriveLap(1, 2, 3);
        Input.SetAxis("Horizontal", 0f);
        Load("MenuTrackResults");
        Click("ButtonReplay");
        Assert.Equal("Track1", Level);
        CarController car = ActiveCar;
        Assert.False(car.InputEnabled);

        Input.SetAxis("Vertical", -1f); // the player's input does not count
        Assert.True(Until(() => car.Recorder.Playing));
        Run(2);
        Assert.Equal(0.5f, car.steerInput);
        Assert.Equal(1f, car.motorInput);
        // Crossing the start line twice, one second apart, ends the replay as ReplayCompleted. The
        // single stored result is the one from the real lap, so the replay adds none.
        Enter("StartLine");
        Seconds(1);
        Enter("StartLine");
        Assert.Equal(TrackManager.RaceStates.ReplayCompleted, General.GetComponent<TrackManager>().RaceState);
        Assert.Single(TrackInfoFunctions.AllTracks[0].GetTopResults());
        Assert.NotNull(Find("PauseReplayMenuObject"));
    }

    /// <summary>
    /// At the default 50 fps the power level stays 0 and the terrain detail distance stays 80.
    /// After 3.2 s at 0.05 s a frame the level becomes 1, and the next load of the track sets the
    /// detail distance to 0.
    /// </summary>
    [Fact]
    public void LowFramerateMarksALowPowerDeviceAndTracksDropFoliage()
    {
        Fresh();
        StartTrack();
        Seconds(4);
        Assert.Equal(0, GameStateManager.Instance.DevicePowerLevel); // 50 fps
        Assert.Equal(80f, Find("Terrain").GetComponent<Terrain>().detailObjectDistance);
        EngineHost.FrameTime = 0.05f; // 20 fps
        Seconds(3.2f);
        Assert.Equal(1, GameStateManager.Instance.DevicePowerLevel);
        Load("Track1");
        Assert.Equal(0f, Find("Terrain").GetComponent<Terrain>().detailObjectDistance);
    }

    /// <summary>
    /// Even under a culture with a decimal comma, the file must use a '.' decimal point and a ','
    /// separator. Each AddValue becomes a row pairing Time.time with the value, in a file named
    /// after the value, and the file is read after the component is destroyed.
    /// </summary>
    [Fact]
    public void CsvWriterWritesEachValueWithItsTimeWhenDestroyed()
    {
        string data = Fresh();
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a decimal comma
        GameObject logger = new GameObject("Logger");
        CSVWriter writer = logger.AddComponent<CSVWriter>();
        Run(1);
        writer.AddValue("speed", 12.5f);
        float t1 = Time.time;
        Run(3);
        writer.AddValue("speed", 13);
        float t2 = Time.time;
        Object.Destroy(logger);
        Run(1);
        // The culture is restored before the assertions, so a failing assert cannot leave it
        // changed for later tests.
        CultureInfo.CurrentCulture = culture;
        string file = Directory.GetFiles(Path.Combine(data, "CSVWriter"), "speed_*.csv").Single();
        Assert.Equal(new[] { "time,value", t1.ToString(CultureInfo.InvariantCulture) + ",12.5", t2.ToString(CultureInfo.InvariantCulture) + ",13" }, File.ReadAllLines(file));
    }

    /// <summary>
    /// Each stored-data helper must read back what it wrote. Owned quantities keep -1 as it is, and
    /// attached items keep their order and duplicates.
    /// </summary>
    [Fact]
    public void StoredDataRoundTrips()
    {
        string data = Fresh();
        var settings = new GameSettings { ControlMethod = GameSettings.ControlMethods.ScreenHalvesSteering, ControlMethodSet = true,
            PlayerOnlineName = "bob", SoundMuted = true, SteerSensitivity = 1.5f };
        UtilsIOS.SaveSettings("/StoredData/S.xml", settings);
        GameSettings loaded = UtilsIOS.LoadSettings("/StoredData/S.xml");
        Assert.Equal((settings.ControlMethod, true, "bob", true, 1.5f),
            (loaded.ControlMethod, loaded.ControlMethodSet, loaded.PlayerOnlineName, loaded.SoundMuted, loaded.SteerSensitivity));

        UtilsIOS.SerializeOwnedItems("/StoredData/O.xml", new List<OwnedItem> { new OwnedItem("1", -1), new OwnedItem("4", 2) });
        Assert.Equal(new[] { ("1", -1), ("4", 2) }, UtilsIOS.DeserializeOwnedItems("/StoredData/O.xml").Select(o => (o.ItemId, o.Quantity)));
        UtilsIOS.SerializeAttachedItems("/StoredData/A.xml", new List<string> { "4", "1", "4" });
        Assert.Equal(new[] { "4", "1", "4" }, UtilsIOS.DeserializeAttachedItems("/StoredData/A.xml"));

        Utils.SerializeToXML("/StoredData/L.xml", new List<OwnedItem> { new OwnedItem("5", 3) });
        Assert.Equal(3, Utils.DeserializeFromXML<List<OwnedItem>>("/StoredData/L.xml").Single().Quantity);
        // A missing file gives null from DeserializeFromXML. loadXML instead returns a document
        // with no root.
        Assert.Null(Utils.DeserializeFromXML<List<OwnedItem>>("/StoredData/None.xml"));

        Utils.saveXML("/StoredData/X/x.xml", new System.Xml.Linq.XDocument(new System.Xml.Linq.XElement("a", "12345")));
        // Overwriting with a shorter document must leave no trailing bytes from the longer one;
        // otherwise the reload would not parse to "1".
        Utils.saveXML("/StoredData/X/x.xml", new System.Xml.Linq.XDocument(new System.Xml.Linq.XElement("a", "1"))); // shorter
        Assert.Equal("1", Utils.loadXML("/StoredData/X/x.xml").Root.Value);
        Assert.Null(Utils.loadXML("/StoredData/None.xml").Root);

        UtilsIOS.SerializeSettings(Path.Combine(data, "Full", "s.xml"), settings); // a full path, not under the data folder
        using var file = File.OpenRead(Path.Combine(data, "Full", "s.xml"));
        // Reading the file back with a plain XmlSerializer shows that SerializeSettings writes the
        // standard XmlSerializer format.
        Assert.Equal("bob", ((GameSettings)new System.Xml.Serialization.XmlSerializer(typeof(GameSettings)).Deserialize(file)).PlayerOnlineName);
    }
}
