// The prefabs the game instantiates: those it loads by path (served through EngineHost.AssetProvider) and those
// the scenes hold in fields. Each has only the objects, names, components and wiring the scripts look up.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Make;

/// <summary>
/// Prefabs are built on first request through EngineHost.MakePrefab and then kept, so every later
/// request for the same path or property returns the same object. Scripts find the objects built
/// here by these names and wired fields.
/// </summary>
static class Prefabs
{
    /// <summary>
    /// These are builders keyed by exact Resources path. Some paths share a builder: each
    /// ScreenSize control path builds the same objects as its plain form, so "TouchGasScreenSize"
    /// and "TouchGas" both give a canvas named TouchGas holding one Gas slider. Car paths are not
    /// listed here; Load works them out from the car list.
    /// </summary>
    static readonly Dictionary<string, Func<GameObject>> byPath = new Dictionary<string, Func<GameObject>>
    {
        { "GUI/UIPrefabs/PauseMenuObject", PauseMenu },
        { "GUI/UIPrefabs/PauseReplayMenuObject", PauseReplayMenu },
        { "GUI/UIPrefabs/CarDashboard", CarDashboard },
        { "GUI/UIPrefabs/ControlSelectionMenuObject", ControlSelection },
        { "GUI/UIPrefabs/SteeringHelpUIObject", () => { GameObject c = Canvas("SteeringHelpUIObject"); Label(c, "TextSteeringHelp"); return c; } },
        { "GUI/UIPrefabs/RaceInfoUIObject", RaceInfo },
        { "GUI/UIPrefabs/ResultsMenuObject", () => { GameObject c = Canvas("ResultsMenuObject"); Results(Ui("ResultsMenu", c), true); return c; } },
        { "GUI/UIPrefabs/SettingsMenuObject", () => { GameObject c = Canvas("SettingsMenuObject"); Scenes.Settings(c, false); return c; } },
        { "GUI/UIPrefabs/LoadingScreen", LoadingScreen },
        { "Prefabs/OnScreenControls/SmallerVirtualPedals", VirtualPedals },
        { "Prefabs/OnScreenControls/SmallerVirtualPedalsScreenSize", VirtualPedals },
        { "Prefabs/OnScreenControls/TouchGasSliderSteer", () => SliderControls("TouchGasSliderSteer", true) },
        { "Prefabs/OnScreenControls/TouchGasSliderSteerScreenSize", () => SliderControls("TouchGasSliderSteer", true) },
        { "Prefabs/OnScreenControls/TouchGas", () => SliderControls("TouchGas", false) },
        { "Prefabs/OnScreenControls/TouchGasScreenSize", () => SliderControls("TouchGas", false) },
        { "Prefabs/CarTrail", () => { GameObject go = Obj("CarTrail"); go.AddComponent<TrailRenderer>(); return go; } },
        { "Prefabs/SkidmarkRenderer", () => { GameObject go = Obj("SkidmarkRenderer"); go.AddComponent<TrailRenderer>(); return go; } },
        { "Prefabs/DustParticleSystem", () => { GameObject go = Obj("DustParticleSystem"); go.AddComponent<ParticleSystem>().Play(); return go; } },
        { "Prefabs/SceneTextMesh", () => { GameObject go = Obj("SceneTextMesh"); go.AddComponent<MeshRenderer>(); go.AddComponent<TextMesh>(); return go; } },
    };
    /// <summary>
    /// Built prefabs are cached by the requested path, and only Load fills this cache. A null
    /// result is never stored, so an unknown path is looked up again on every call. Two paths that
    /// share a builder each get their own cached prefab.
    /// </summary>
    static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

    /// <summary>EngineHost.AssetProvider: the prefab at a Resources path, or null (sprites, textures, unknown paths).</summary>
    public static UnityEngine.Object Load(string path)
    {
        // A cache hit returns before any lookup, so a path's builder runs at most once.
        if (made.TryGetValue(path, out GameObject prefab)) return prefab;
        Func<GameObject> build;
        // The "Prefabs/Cars/" prefix is stripped, so "Prefabs/Cars/X" gives the car name "X". Any
        // other path gives null and goes to the byPath table.
        string carPrefab = path.StartsWith("Prefabs/Cars/") ? path.Substring("Prefabs/Cars/".Length) : null;
        // A car is built only when some CarSelector.Cars entry has exactly that Prefab name. An
        // unlisted car path falls through to byPath, finds nothing there and returns null.
        if (carPrefab != null && CarSelector.Cars.Exists(c => c.Prefab == carPrefab)) build = () => Car(carPrefab);
        else if (!byPath.TryGetValue(path, out build)) return null;
        // The assignment stores the new prefab under the requested path and returns it in one
        // step.
        return made[path] = EngineHost.MakePrefab(build);
    }

    // Prefabs held in scene fields
    static GameObject listTextItem, trackItem, shopItem, shopCategory, localResultRow, onlineResultRow;
    /// <summary>
    /// Each of these properties builds its prefab on first read and keeps it in the matching field;
    /// the ?? reuses it after that. The list text item is a bare label built with no parent.
    /// </summary>
    public static GameObject ListTextItem { get { return listTextItem ?? (listTextItem = EngineHost.MakePrefab(() => Label(null, "ListTextItem").gameObject)); } }
    public static GameObject TrackItem { get { return trackItem ?? (trackItem = EngineHost.MakePrefab(MakeTrackItem)); } }
    public static GameObject ShopItem { get { return shopItem ?? (shopItem = EngineHost.MakePrefab(MakeShopItem)); } }
    public static GameObject ShopCategory { get { return shopCategory ?? (shopCategory = EngineHost.MakePrefab(MakeShopCategory)); } }
    /// <summary>
    /// Local and online rows are separate prefabs because ResultRow wires different children for
    /// each kind.
    /// </summary>
    static GameObject LocalResultRow { get { return localResultRow ?? (localResultRow = EngineHost.MakePrefab(() => ResultRow(false))); } }
    static GameObject OnlineResultRow { get { return onlineResultRow ?? (onlineResultRow = EngineHost.MakePrefab(() => ResultRow(true))); } }

    static GameObject MakeTrackItem()
    {
        GameObject go = Ui("TrackItem");
        // MenuTrackItem gets its select button, name and best-time labels, and thumbnail, all
        // direct children of the item.
        Wire(go.AddComponent<MenuTrackItem>(), "SelectButton", Btn(go, "ButtonSelectTrack", "SELECT"), "NameText", Label(go, "TextTrackName"),
            "BestTimeValueText", Label(go, "TextBestTime"), "ThumbnailImage", Img(go, "ImageThumbnail"));
        return go;
    }

    static GameObject MakeShopItem()
    {
        GameObject go = Ui("ShopItem");
        // The buy button starts with empty text. Its first child Text is wired separately as
        // BuyButtonText, so the shop script can set the label.
        Button buy = Btn(go, "ButtonBuy", "");
        Wire(go.AddComponent<ShopItem>(), "BuyButton", buy, "BuyButtonText", buy.GetComponentInChildren<Text>(), "NameText", Label(go, "TextItemName"),
            "DescriptionText", Label(go, "TextItemDescription"), "PriceText", Label(go, "TextPrice"), "ItemImage", Img(go, "ImageItem"));
        return go;
    }

    static GameObject MakeShopCategory()
    {
        GameObject go = Ui("ShopCategory");
        // The category entry follows the shop item's layout, but its button has the fixed text
        // OPEN and it has no price.
        Wire(go.AddComponent<ShopCategory>(), "OpenButton", Btn(go, "ButtonOpenCategory", "OPEN"), "NameText", Label(go, "TextCategoryName"),
            "DescriptionText", Label(go, "TextCategoryDescription"), "ItemImage", Img(go, "ImageCategory"));
        return go;
    }

    // Local rows have a replay button and no player name; online rows show the name.
    static GameObject ResultRow(bool online)
    {
        GameObject go = Ui("ResultItem");
        // Fields a row kind does not use are wired to null: online rows get no ReplayButton, and
        // local rows get no PlayerNameText.
        Wire(go.AddComponent<ResultListItem>(), "RankingText", Label(go, "TextRanking"), "ResultText", Label(go, "TextResult"),
            "ReplayButton", online ? null : Btn(go, "ButtonReplay", "REPLAY"), "PlayerNameText", online ? Label(go, "TextPlayerName") : null);
        return go;
    }

    /// <summary>
    /// The track results menu: the MenuTrackResults scene (manager on the Canvas) or, after a race, the ResultsMenuObject's
    /// child (Play and View track destroy its parent). Each ResultsMenu finds the manager two levels up.
    /// </summary>
    public static void Results(GameObject m, bool afterRace)
    {
        // Both result lists sit directly under the menu object, so OfflineMenu and OnlineMenu
        // below refer to these same two objects.
        GameObject local = Ui("LocalResults", m), online = Ui("OnlineResults", m, false);
        ResultList(local, true);
        ResultList(online, false);
        // Wire returns the component, kept in rm so more fields can be added below depending on
        // the mode. Button texts follow the mode: after a race Play reads "DRIVE AGAIN" and Back
        // reads "TRACK SELECT".
        ResultsMenuManager rm = Wire(m.AddComponent<ResultsMenuManager>(), "AfterRaceMode", afterRace,
            "Play", Btn(m, "ButtonPlay", afterRace ? "DRIVE AGAIN" : "PLAY"), "Back", Btn(m, "ButtonBack", afterRace ? "TRACK SELECT" : "BACK"),
            "OfflineMenu", local, "OnlineMenu", online, "NextTrackButton", Btn(m, "ButtonNextTrack", "NEXT TRACK"),
            "LocalScoresButton", Btn(m, "ButtonLocalScores", "LOCAL", false), "GlobalScoresButton", Btn(m, "ButtonGlobalScores", "ONLINE"),
            "LocalScoresSelectedImage", Img(m, "ImageLocalSelected"), "GlobalScoresSelectedImage", Img(m, "ImageGlobalSelected", false));
        // Outside a race only a title label is added. The after-race panels are never built, so
        // their fields stay unassigned.
        if (!afterRace)
        {
            Wire(rm, "TitleText", Label(m, "TextTitle"));
            return;
        }
        GameObject done = Ui("CompletedPanel", m, false), invalid = Ui("InvalidPanel", m, false);
        Label(invalid, "TextInvalidLap", "LAP NOT VALID: CHECKPOINTS MISSED");
        // The send panel is a child of the completed panel, so anything that hides CompletedPanel
        // also hides the name input and the send buttons.
        GameObject send = Ui("SendResultPanel", done);
        InputField name = Ui("InputName", send).AddComponent<InputField>();
        // The invalid-name and sending messages are wired as GameObjects rather than Text
        // components, while the time and ranking labels are wired as Text.
        Wire(rm, "ViewTrackButton", Btn(m, "ButtonViewTrack", "VIEW TRACK"), "CompletedPanel", done, "InvalidCompletPanel", invalid,
            "CompletedTimeText", Label(done, "TextCompletedTime"), "CompletedRankingText", Label(done, "TextYouRanked"), "SendResultPanel", send,
            "NameInput", name, "InvalidNameText", Label(send, "TextInvalidName", "NAME NEEDS 3 CHARACTERS", false).gameObject,
            "SendingText", Label(send, "TextSending", "SENDING...", false).gameObject,
            "SendResultButton", Btn(send, "ButtonSendResult", "SEND"), "CancelSendButton", Btn(send, "ButtonCancelSend", "CANCEL"));
    }

    static void ResultList(GameObject menu, bool offline)
    {
        // List gets the list's name and the item panel's name, and returns the item panel. Its
        // parent is the object that receives ResultsMenu.
        GameObject panel = List(menu, offline ? "LocalResultsList" : "OnlineResultsList", "ItemPanel");
        GameObject view = panel.transform.parent.gameObject;
        // The Offline flag picks both the script's mode and the row prefab, so local lists always
        // spawn rows with a replay button.
        Wire(view.AddComponent<ResultsMenu>(), "Offline", offline, "ResultItemPrefab", offline ? LocalResultRow : OnlineResultRow, "ItemPanel", panel.transform,
            "HighlightTextColor1", Color.yellow, "HighlightTextColor2", Color.red,
            "LoadingResultsText", Label(view, "TextLoadingResults", "LOADING RESULTS...", false).gameObject,
            "NoResultsText", Label(view, "TextNoResults", "NO RESULTS", false).gameObject);
    }

    // Closing hides the parent, so each pause menu sits under its root.
    static GameObject PauseMenu()
    {
        // The menu script sits on a child of the canvas, and the canvas is what the loader gets as
        // the prefab.
        GameObject c = Canvas("PauseMenuObject"), m = Ui("PauseMenu", c);
        Wire(m.AddComponent<PauseMenu>(), "CloseBtn", Btn(m, "ButtonClose", "CONTINUE"), "RestartBtn", Btn(m, "ButtonRestart", "RESTART"),
            "TrackSelectBtn", Btn(m, "ButtonTrackSelect", "TRACK SELECT"), "SettingsBtn", Btn(m, "ButtonSettings", "SETTINGS"));
        return c;
    }

    static GameObject PauseReplayMenu()
    {
        GameObject c = Canvas("PauseReplayMenuObject"), m = Ui("PauseReplayMenu", c);
        // The replay pause menu has no settings button, and its restart button reads "REPLAY
        // AGAIN".
        Wire(m.AddComponent<PauseReplayMenu>(), "CloseBtn", Btn(m, "ButtonClose", "CONTINUE"), "RestartBtn", Btn(m, "ButtonRestart", "REPLAY AGAIN"),
            "TrackSelectBtn", Btn(m, "ButtonTrackSelect", "TRACK SELECT"));
        return c;
    }

    static GameObject CarDashboard()
    {
        GameObject c = Canvas("CarDashboard"), speed = Ui("SpeedMeter", c), lap = Ui("LapTimer", c);
        // SpeedMeter gets its needle image, its digital speed label and its degreesToMax value.
        Wire(speed.AddComponent<SpeedMeter>(), "needle", Img(speed, "Needle"), "digitalSpeedText", Label(speed, "TextSpeed"), "degreesToMax", 260f);
        Wire(lap.AddComponent<LapTimer>(), "LapTimeText", Label(lap, "TextLapTime"));
        return c;
    }

    // OK hides the menu's own object, which UserInterface keeps as the root.
    static GameObject ControlSelection()
    {
        GameObject c = Canvas("ControlSelectionMenuObject");
        Label(c, "TextTitle", "SELECT CONTROLS");
        // The three steering markers are wired as GameObjects. The OK button and the description
        // label go in through a FirstTimeSelectionElements value rather than as separate fields.
        Wire(c.AddComponent<ControlSelectionMenu>(), "KeyboardBtn", Btn(c, "ButtonKeyboard", "KEYBOARD"), "TouchBtn", Btn(c, "ButtonTouch", "TOUCH"),
            "TiltTouchGasBtn", Btn(c, "ButtonTiltTouchGas", "TILT"), "ScreenHalvesBtn", Btn(c, "ButtonScreenHalves", "SCREEN HALVES"),
            "TiltSteerActive", Img(c, "TiltSteerActive").gameObject, "TouchSteerActive", Img(c, "TouchSteerActive").gameObject,
            "ScreenHalvesSteerActive", Img(c, "ScreenHalvesSteerActive").gameObject,
            "firstTimeSelectionElements", new ControlSelectionMenu.FirstTimeSelectionElements { OkButton = Btn(c, "ButtonOk", "OK"),
                SelectedDescriptionText = Label(c, "TextSelectedDescription") });
        return c;
    }

    static GameObject RaceInfo()
    {
        GameObject c = Canvas("RaceInfoUIObject"), race = Ui("RaceInfoPanel", c, false);
        // This label is created but not wired; it exists only so it can be found by its name.
        Label(race, "TotalTimeValue");
        // Both sector panels are children of the canvas, next to the race panel rather than inside
        // it.
        Wire(c.AddComponent<UIRaceResults>(), "raceInfoPanel", race, "sectorInfoPanel", SectorPanel(c, "SectorInfoPanel", true),
            "sectorInfoNoRacePanel", SectorPanel(c, "SectorInfoNoRacePanel", false));
        return c;
    }

    static GameObject SectorPanel(GameObject parent, string name, bool lastLap)
    {
        GameObject p = Ui(name, parent, false);
        Label(p, "TextTitle");
        Label(p, "TextSectorPersonalValue");
        Label(p, "TextSectorGlobalValue");
        // Only the panel built with lastLap true gets the time and average speed labels.
        // SectorInfoPanel ends up with five labels and SectorInfoNoRacePanel with three.
        if (lastLap)
        {
            Label(p, "TextSectorTimeValue");
            Label(p, "TextSectorAvgSpeedValue");
        }
        return p;
    }

    static GameObject LoadingScreen()
    {
        GameObject c = Canvas("LoadingScreen");
        // LoadingScreen gets the loading label, created with fixed text, and an empty series
        // label.
        Wire(c.AddComponent<LoadingScreen>(), "LoadingText", Label(c, "TextLoading", "LOADING..."), "SeriesText", Label(c, "TextSeries"));
        return c;
    }

    // On-screen controls: CarController reads the InputScripts named Steer and Gas and the InputButtons Left, Right, Brake.
    static GameObject VirtualPedals()
    {
        // Both pedal paths build a canvas named SmallerVirtualPedals, including the ScreenSize
        // path. The canvas holds one arrow each for Brake, Left and Right.
        GameObject c = Canvas("SmallerVirtualPedals");
        foreach (string n in new[] { "Brake", "Left", "Right" }) Arrow(c, n, false);
        return c;
    }

    static GameObject SliderControls(string name, bool steer)
    {
        GameObject c = Canvas(name);
        // With steer true the canvas gets Steer and Gas sliders; otherwise it gets only Gas.
        foreach (string n in steer ? new[] { "Steer", "Gas" } : new[] { "Gas" })
        {
            GameObject go = Ui(n, c);
            // Each slider's minimum is lowered to -1, for Gas as well as Steer, before
            // AdvancedSlider is added next to it.
            go.AddComponent<Slider>().minValue = -1f;
            go.AddComponent<AdvancedSlider>();
        }
        return c;
    }

    /// <summary>
    /// A car: root with CarController, Rigidbody, BoxCollider and CarAntiRoll; WheelColliders/WheelFL..WheelRR (WheelCollider, Wheel,
    /// WheelHelper with a Skidmarks child, WheelEffects); Chasis with ChasisModel, WheelMeshes, the driver and the first-person camera.
    /// </summary>
    static GameObject Car(string name)
    {
        GameObject car = Obj(name);
        // This mass is what Program.Contact reads for the wheel load: 1200 × 9.81 / 4 gives about
        // 2943 N per wheel.
        car.AddComponent<Rigidbody>().mass = 1200f;
        car.AddComponent<BoxCollider>();
        GameObject chasis = Obj("Chasis", car), model = Obj("ChasisModel", chasis), meshes = Obj("WheelMeshes", chasis), colliders = Obj("WheelColliders", car);
        model.AddComponent<MeshRenderer>();
        GameObject driver = Obj("Driver", chasis, -0.35f, 0.6f, 0f);
        driver.AddComponent<Animator>();
        driver.AddComponent<DriverControl>();
        // The driver and the first-person camera share the same x offset, and the camera sits 0.5
        // higher.
        Obj("FirstPersonCamera", chasis, -0.35f, 1.1f, 0.1f).AddComponent<Camera>();
        string[] names = { "FL", "FR", "RL", "RR" };
        for (int i = 0; i < 4; i++)
        {
            // The index order FL, FR, RL, RR gives front for i 0 and 1 and left for even i. For
            // example, i = 2 is RL, at x -0.8 and z -1.3.
            bool front = i < 2, left = i % 2 == 0;
            float x = left ? -0.8f : 0.8f, z = front ? 1.3f : -1.3f;
            // Each wheel mesh and its collider get the same local offset, under different parents
            // (WheelMeshes and WheelColliders).
            GameObject mesh = Obj("WheelMesh" + names[i], meshes, x, 0.35f, z);
            GameObject w = Obj("Wheel" + names[i], colliders, x, 0.35f, z);
            WheelCollider wc = w.AddComponent<WheelCollider>();
            wc.radius = 0.35f;
            wc.suspensionDistance = 0.2f;
            // Front wheels steer, rear wheels are powered and all four brake. Exactly one
            // WheelPositionOnCar flag is true for each wheel.
            Wire(w.AddComponent<Wheel>(), "Steerable", front, "Powered", !front, "Brakeable", true, "WheelMesh", mesh.transform,
                "wheelPosition", new Wheel.WheelPositionOnCar { FrontLeft = front && left, FrontRight = front && !left, RearLeft = !front && left, RearRight = !front && !left });
            w.AddComponent<WheelHelper>();
            // Each wheel gets an empty child named Skidmarks, created before WheelEffects is added
            // with its dust and skidmark effects turned on.
            Obj("Skidmarks", w);
            Wire(w.AddComponent<WheelEffects>(), "DustEffect", true, "SkidmarkEffect", true);
        }
        car.AddComponent<CarAntiRoll>();
        // CarController is added after all wheels and children exist. Its body and wheel mesh
        // containers are the chassis model and WheelMeshes objects built above.
        Wire(car.AddComponent<CarController>(), "CarBodyContainer", model, "WheelMeshContainer", meshes);
        return car;
    }
}
