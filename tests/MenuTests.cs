/*
 * Exercises the game's menus end to end through the static helpers of GameTest. Each test starts
 * from fresh stored data, loads a scene, then clicks buttons or sets control values, and checks
 * on-screen texts, the current Level and what was saved under StoredData. Setting a Slider's value
 * or a Toggle's isOn raises its value-changed event, so controls can be driven without a pointer.
 * Order matters throughout: a click that loads another level changes what Find and Text see
 * afterwards.
 */
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static GameTest;

/// <summary>The menus, driven through the host's scenes.</summary>
public class MenuTests
{
    [Fact]
    public void MainMenuStartCountsAPlayKeepsTheFirstRunAndOpensCarSelect()
    {
        // Fresh() returns the data folder; the statistics file must exist as soon as MenuMain has
        // loaded, since it is read straight after.
        string stats = Path.Combine(Fresh(), "StoredData", "Statistics.xml");
        Load("MenuMain");
        var doc = XDocument.Load(stats);
        Assert.NotEmpty(doc.Root.Element("first_run_time").Value);
        doc.Root.Element("first_run_time").Value = "01.01.2020 10:00:00"; // an earlier run
        doc.Save(stats);

        Click("ButtonStart");
        Assert.Equal("MenuCarSelect", Level);
        Load("MenuMain");
        Click("ButtonStart");

        // One start per MenuMain load gives play_count 2, and the backdated first_run_time has
        // survived both starts.
        doc = XDocument.Load(stats);
        Assert.Equal("2", doc.Root.Element("play_count").Value);
        Assert.Equal("01.01.2020 10:00:00", doc.Root.Element("first_run_time").Value);
    }

    [Fact]
    public void GameInfoShowsVersionAndDeviceAndGoesBack()
    {
        Fresh();
        Load("MenuMain");
        Click("ButtonInfo");
        Assert.Equal("0.8.4", Text("TextVersion"));
        Assert.Contains("Screen resolution 1280 x 720", Text("TextSystemInfo"));
        Click("ButtonBack");
        Assert.Equal("MenuMain", Level);
    }

    [Fact]
    public void SettingsAreSavedAndTheCarAppliesThem()
    {
        Fresh();
        Load("MenuMain");
        Click("ButtonSettings");
        Assert.Equal(10f, Find("SliderSensitivity").GetComponent<Slider>().value);
        Find("SliderSensitivity").GetComponent<Slider>().value = 5f;
        Find("ToggleMuteSound").GetComponent<Toggle>().isOn = true;
        Click("ButtonOk");
        Assert.Equal("MenuMain", Level);

        // The checks follow Restart(), so they pass only if ButtonOk wrote the settings: slider
        // value 5 reads back as SteerSensitivity 0.5.
        Restart();
        Assert.Equal(0.5f, GameSettings.Settings.SteerSensitivity);
        CarController car = StartTrack();
        Input.SetAxis("Horizontal", 1f);
        Run(2);
        // A full axis of 1 comes out as steerInput 0.5, matching the saved sensitivity.
        Assert.Equal(0.5f, car.steerInput);
        // The mute toggle saved above silences the listener.
        Assert.Equal(0f, AudioListener.volume);
    }

    [Fact]
    public void FirstRaceAsksForControlsSavesEachPickAndOkStartsThatControl()
    {
        Fresh();
        Load("Track1");
        Assert.NotNull(Find("ControlSelectionMenuObject"));
        // With no control method chosen yet, the selection menu shows and the dashboard is held
        // back.
        Assert.Null(Find("CarDashboard"));

        Click("ButtonTouch");
        GameSettings stored = UtilsIOS.LoadSettings("/StoredData/Settings.xml");
        Assert.Equal(GameSettings.ControlMethods.TouchGasSliderSteer, stored.ControlMethod);
        // A pick is saved at once, but ControlMethodSet stays false until ButtonOk confirms it.
        Assert.False(stored.ControlMethodSet);

        Click("ButtonOk");
        Assert.True(UtilsIOS.LoadSettings("/StoredData/Settings.xml").ControlMethodSet);
        Assert.Null(Find("ControlSelectionMenuObject"));
        Assert.NotNull(Find("CarDashboard"));
        Assert.Equal("TouchGasSliderSteer", General.GetComponent<UserInterface>().activeOnScreenControl.name);
        Find("Steer").GetComponent<Slider>().value = -1f;
        Run(2);
        // Two frames carry the steer slider's -1 through to the car.
        Assert.Equal(-1f, ActiveCar.steerInput);

        TapGuiButton(2); // track view: no controls
        TapEscape();
        TapEscape();
        Assert.Null(Find("TouchGasSliderSteer"));
        TapGuiButton(2); // back to the car view
        // Coming back to the car view must restore exactly one copy of the control, not add a
        // second.
        Assert.Single(EngineHost.SceneObjects, g => g && g.name == "TouchGasSliderSteer");
    }

    [Fact]
    public void CarSelectBrowsesCarsShowsTunedPowerAndPlaysTuned()
    {
        Fresh();
        Utils.SerializeToXML("/StoredData/Car1001AttachedItems.xml", new List<string> { "1" });
        Load("MenuCarSelect");
        Run(20); // the preview grows in before the car can change
        Assert.Equal("COUPE", Text("TextCarName"));
        Assert.Equal("150.0 HP", Text("TextCarPower"));
        Assert.Equal("1200 KG", Text("TextCarWeight"));
        // The booster attached in Car1001AttachedItems.xml adds 30 HP on top of the stock 150.
        Assert.Equal("+30.0 HP", Text("TextCarPowerTuned"));
        Assert.Equal("- ENGINE BOOSTER", Text("ListTextItem(Clone)"));

        Click("ButtonNextCar");
        Assert.Equal("ROADSTER", Text("TextCarName"));
        Assert.Equal("190.0 HP", Text("TextCarPower"));
        Assert.NotNull(Find("TextNoItemsAttached"));
        // Another 20 frames, since the preview has to grow in again before the car can change.
        Run(20);
        Click("ButtonNextCar");
        // The car after ROADSTER is COUPE again, so browsing wraps round.
        Assert.Equal("COUPE", Text("TextCarName"));

        Click("ButtonPlayTuned");
        Assert.Equal("MenuTrackSelect", Level);
        Assert.Equal("Coupe", GameStateManager.Instance.SelectedCar.Name);
        Assert.True(GameStateManager.Instance.PlayWithTweakedCar);
    }

    /// <summary>
    /// Single throws unless exactly one ShopItem has the id, so the category holding it must be
    /// open.
    /// </summary>
    static Button BuyButton(string itemId) =>
        Object.FindObjectsOfType<ShopItem>().Single(i => i.Id == itemId).transform.FindChild("ButtonBuy").GetComponent<Button>();

    [Fact]
    public void ShopAddsFreeItemsBillsSkuItemsAndRestoresPurchases()
    {
        Fresh();
        Load("MenuItemShop");
        Assert.Null(Find("WaitingPanel"));
        Click("ButtonOpenCategory"); // engine: no SKUs
        Click(BuyButton("4"));
        // Item 4 has no SKU, so it is added for free with a count of 1.
        Assert.Equal(1, CarItemsXmlFunctions.GetOwnedItemQty("4"));
        Assert.Equal("ALREADY BOUGHT", BuyButton("4").GetComponentInChildren<Text>().text);

        EngineHost.FrameTime = 0.05f; // 20 fps: several fixed steps a frame
        TapEscape(); // back once: to the categories
        // At 0.05 s a frame against a 0.02 s fixed step, each frame runs two or three fixed steps,
        // yet the escape must still go back only one screen.
        EngineHost.FrameTime = 0.02f;
        Assert.Equal("MenuItemShop", Level);
        Click("ButtonOpenCategory", 2); // brakes: the ABS module has a SKU
        Click(BuyButton("3"));
        // Without a paid purchase the SKU item is not added and a failure message shows.
        Assert.Equal(0, CarItemsXmlFunctions.GetOwnedItemQty("3"));
        Assert.Equal("PURCHASE FAILED", Text("MessageTitle"));

        OnePF.StoreStandIn.PayNextPurchase = true;
        Click(BuyButton("3"));
        // A store purchase is recorded as quantity -1, unlike the count of 1 for a free item.
        Assert.Equal(-1, CarItemsXmlFunctions.GetOwnedItemQty("3"));
        Assert.Equal("PURCHASE COMPLETED", Text("MessageTitle"));

        NewData(); // reinstalled: nothing owned here, the store still has the purchase
        Load("MenuItemShop");
        Assert.Equal(0, CarItemsXmlFunctions.GetOwnedItemQty("3"));
        Click("ButtonRestorePurchases");
        Assert.Equal(-1, CarItemsXmlFunctions.GetOwnedItemQty("3"));
        Assert.Equal("RESTORED 1 ITEM", Text("MessageText"));
    }

    static string[] Attached() => CarItemsXmlFunctions.LoadAttachedModifiers(1001).Select(i => i.Id).ToArray();

    [Fact]
    public void WorkshopAttachesDetachesShowsConflictsAndGoesToStore()
    {
        Fresh();
        // Both items are owned first, since the workshop only offers owned items for attaching.
        CarItemsXmlFunctions.AddOwnedItem("1");
        CarItemsXmlFunctions.AddOwnedItem("4");
        Load("MenuCarWorkshop");
        Click("ButtonOpenCategory");

        Click(BuyButton("4"));
        Assert.Equal(new[] { "4" }, Attached());
        Assert.Equal("REMOVE FROM CAR", BuyButton("4").GetComponentInChildren<Text>().text);

        Click(BuyButton("1"));
        Assert.Equal("SPORT EXHAUST", Text("TextConflictingItems"));
        // Item 1 conflicts with the attached item 4: the dialog names it and nothing is attached.
        Assert.Equal(new[] { "4" }, Attached());
        Click("ButtonConflictOk");
        Assert.Null(Find("ConflictDialog"));

        Click(BuyButton("4"));
        Assert.Empty(Attached());
        Assert.Equal("ADD TO CAR", BuyButton("4").GetComponentInChildren<Text>().text);

        Click("ButtonBack");
        Click("ButtonOpenCategory", 2); // brakes: none owned
        Assert.NotNull(Find("NoItemsPanel"));
        Click("ButtonGoToStore");
        Assert.Equal("MenuItemShop", Level);
    }

    [Fact]
    public void TrackSelectShowsLockChainAndBestTimeAndOpensResults()
    {
        Fresh();
        TrackInfoFunctions.AllTracks[0].saveTrackTime(61234, 1);
        Load("MenuTrackSelect");
        Assert.Equal("FOREST LOOP", Text("TextTrackName"));
        // 61234 ms is 61.234 s, shown as one minute and 1.23 seconds.
        Assert.Equal("01:01.23", Text("TextBestTime", 1));
        Assert.Equal("NOT COMPLETED", Text("TextBestTime", 2));
        // The third track stays locked while the second has no time.
        Assert.False(Button("ButtonSelectTrack", 3).interactable);

        Click("ButtonSelectTrack", 2);
        Assert.Equal("MenuTrackResults", Level);
        // The second button opens results with the second track made active.
        Assert.Same(TrackInfoFunctions.AllTracks[1], TrackInfoFunctions.ActiveTrack);
    }

    [Fact]
    public void TrackResultsShowTitleAndLocalTableAndPlayLoadsTheTrack()
    {
        Fresh();
        TrackInfo track = TrackInfoFunctions.AllTracks[0];
        track.saveTrackTime(70000, 1, "/StoredData/Replays/r.xml");
        track.saveTrackTime(65000, 1);
        track.saveTrackTime(60000, 2);
        GameStateManager.Instance.SelectedCar = CarSelector.Cars[0];
        TrackInfoFunctions.ActiveTrack = track;
        Load("MenuTrackResults");

        // NON-TUNED because PlayWithTweakedCar was never set after Fresh().
        Assert.Equal("NON-TUNED COUPE + FOREST LOOP", Text("TextTitle"));
        Assert.Equal(new[] { "1.", "2." }, new[] { Text("TextRanking", 1), Text("TextRanking", 2) });
        // The two runs saved with 1 are listed fastest first; the 60000 run, saved with 2, is not
        // in this table.
        Assert.Equal(new[] { "01:05.00", "01:10.00" }, new[] { Text("TextResult", 1), Text("TextResult", 2) });
        Assert.Null(Find("TextResult", 3));
        // Only one saved run has a replay file, so only one ButtonReplay exists.
        Assert.Null(Find("ButtonReplay", 2));
        Assert.NotNull(Find("ButtonReplay", 1));
        Assert.True(Button("ButtonNextTrack").interactable);

        Click("ButtonPlay");
        Assert.Equal("Track1", Level);
    }

    [Fact]
    public void LoadingScreenNamesTheTrackAndSeries()
    {
        Fresh();
        GameStateManager.Instance.SelectedCar = CarSelector.Cars[0];
        GameStateManager.Instance.PlayWithTweakedCar = true;
        TrackInfoFunctions.ActiveTrack = TrackInfoFunctions.AllTracks[0];
        Load("MenuTrackResults");
        Button("ButtonPlay").onClick.Invoke();
        // Texts are taken before Run(1) because the level load that follows replaces the scene;
        // the held references still carry what the loading screen showed.
        Text[] texts = Object.FindObjectOfType<LoadingScreen>().GetComponentsInChildren<Text>();
        Run(1); // its one frame, then the level loads
        Assert.Equal("Track1", Level);
        // The second line reads TUNED because PlayWithTweakedCar was set to true.
        Assert.Equal(new[] { "LOADING FOREST LOOP...", "TUNED CAR SERIES" }, texts.Select(t => t.text));
    }
}
