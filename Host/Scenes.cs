// The scenes the game loads, built with just the objects, names, components and wiring its scripts look up.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Make;

static class Scenes
{
    /// <summary>
    /// Menu scene names, each with its own case in Build. A level name that is not listed here but
    /// matches a track's TrackId is built as a track instead.
    /// </summary>
    public static readonly string[] Menus = { "MenuMain", "MenuSettings", "MenuGameInfo", "MenuCarSelect", "MenuTrackSelect",
        "MenuTrackResults", "MenuItemShop", "MenuCarWorkshop" };

    public static bool Has(string level)
    {
        // A name counts as known if it is one of Menus or equals the TrackId of some entry in
        // TrackInfoFunctions.AllTracks.
        return Array.IndexOf(Menus, level) >= 0 || TrackInfoFunctions.AllTracks.Exists(t => t.TrackId == level);
    }

    public static void Build(string level)
    {
        // Menu names go to their own builders. Every accepted track name falls through to default
        // and gets the same ring layout from Track, which takes no argument, so all tracks are
        // built alike. A name that Has rejects builds nothing.
        switch (level)
        {
            case "MenuMain": MenuMain(); break;
            // The settings scene gets a fresh canvas as its root and exitToMain set to true. The
            // same builder is reused with a different root elsewhere.
            case "MenuSettings": Settings(Canvas(), true); break;
            case "MenuGameInfo": GameInfo(); break;
            case "MenuCarSelect": CarSelect(); break;
            case "MenuTrackSelect": TrackSelect(); break;
            case "MenuTrackResults": Prefabs.Results(Canvas(), false); break;
            // The item shop and the workshop share one builder. The flag switches the title, the
            // restore button and the PurchaseManager object.
            case "MenuItemShop": Shop(false); break;
            case "MenuCarWorkshop": Shop(true); break;
            default:
                if (Has(level)) Track();
                break;
        }
    }

    static void MenuMain()
    {
        // Each button is created on the canvas and handed to MenuMain under the field name just
        // before it, e.g. the START button goes in as StartGameButton.
        GameObject c = Canvas();
        Label(c, "TextTitle", "MAIN MENU");
        Wire(c.AddComponent<MenuMain>(), "StartGameButton", Btn(c, "ButtonStart", "START"), "SettingsButton", Btn(c, "ButtonSettings", "SETTINGS"),
            "InfoButton", Btn(c, "ButtonInfo", "INFO"), "ExitButton", Btn(c, "ButtonExit", "EXIT"));
    }

    /// <summary>The settings panel: the MenuSettings scene (exits to the main menu) and the in-race SettingsMenuObject (hides itself).</summary>
    public static void Settings(GameObject root, bool exitToMain)
    {
        Label(root, "TextSensitivity", "STEER SENSITIVITY");
        Slider s = Ui("SliderSensitivity", root).AddComponent<Slider>();
        // The sensitivity slider runs from 1 to 20.
        s.minValue = 1;
        s.maxValue = 20;
        Toggle mute = Ui("ToggleMuteSound", root).AddComponent<Toggle>();
        // The toggle's caption is a child named Label under the toggle itself, not under the
        // canvas.
        Label(mute.gameObject, "Label", "MUTE SOUND");
        // Wire gets the component followed by name/value pairs. Plain values such as the
        // exitToMain flag are passed the same way as objects.
        Wire(root.AddComponent<SettingsMenu>(), "muteSoundToggle", mute, "sensitivitySlider", s, "okButton", Btn(root, "ButtonOk", "OK"), "exitToMain", exitToMain);
    }

    static void GameInfo()
    {
        GameObject c = Canvas();
        Wire(c.AddComponent<MenuGameInfo>(), "versionText", Label(c, "TextVersion"), "systemInfoText", Label(c, "TextSystemInfo"),
            "backButton", Btn(c, "ButtonBack", "BACK"));
    }

    static void CarSelect()
    {
        // The car model spot is a root object at (0, 0, 6), not parented under the canvas.
        GameObject pos = Obj("CarModelPosition", null, 0, 0, 6);
        GameObject c = Canvas();
        GameObject panel = Ui("CarItemPanel", c);
        // The CarInfoView and CarItemView groups are filled as object initialisers and wired as
        // single values. CarItemView gets the empty CarItemPanel made above together with the
        // ListTextItem prefab.
        Wire(c.AddComponent<MenuCarSelect>(), "CarNameText", Label(c, "TextCarName"),
            "NextCarButton", Btn(c, "ButtonNextCar", ">"), "PreviousCarButton", Btn(c, "ButtonPreviousCar", "<"),
            "BackButton", Btn(c, "ButtonBack", "BACK"), "PlayButton", Btn(c, "ButtonPlay", "PLAY"), "PlayTunedButton", Btn(c, "ButtonPlayTuned", "PLAY TUNED"),
            "ShopButton", Btn(c, "ButtonShop", "SHOP"), "WorkshopButton", Btn(c, "ButtonWorkshop", "WORKSHOP"), "CarModelPosition", pos,
            "carInfoView", new MenuCarSelect.CarInfoView { CarPower = Label(c, "TextCarPower"), CarPowerTuned = Label(c, "TextCarPowerTuned"), CarWeight = Label(c, "TextCarWeight") },
            "carItemView", new MenuCarSelect.CarItemView { ListTextItemPrefab = Prefabs.ListTextItem, CarItemPanel = panel.transform,
                NoItemsAttachedText = Label(c, "TextNoItemsAttached", "NO PARTS ATTACHED") });
    }

    static void TrackSelect()
    {
        GameObject c = Canvas();
        // The track list is a scroll view whose item panel transform is wired next to the
        // TrackItem prefab. The arrows are wired by their Image components with false as Arrow's
        // last argument, whereas the shop passes true and takes Button components.
        Wire(c.AddComponent<MenuTrackSelect>(), "trackItemPrefab", Prefabs.TrackItem, "itemPanel", List(c, "TrackScrollView", "TrackItemPanel").transform,
            "backButton", Btn(c, "ButtonBack", "BACK"), "LeftArrow", Arrow(c, "ArrowLeft", false).GetComponent<Image>(),
            "RightArrow", Arrow(c, "ArrowRight", false).GetComponent<Image>());
    }

    static void Shop(bool workshop)
    {
        GameObject c = Canvas();
        Label(c, "TextTitle", workshop ? "WORKSHOP" : "ITEM SHOP");
        // The dialogs and panels below are made with false as Ui's third argument, unlike the
        // title and the item list. Each carries its own labels and buttons, found by name.
        GameObject ok = Ui("OkDialog", c, false);
        Label(ok, "MessageTitle");
        Label(ok, "MessageText");
        Btn(ok, "ButtonOk", "OK");
        GameObject purchasing = Ui("PurchasingDialog", c, false);
        Label(purchasing, "TextPurchasing", "PURCHASING...");
        GameObject restore = Ui("SuggestRestoreDialog", c, false);
        Label(restore, "TextSuggestRestore", "YOU ALREADY OWN THIS ITEM. RESTORE PURCHASES?");
        GameObject conflict = Ui("ConflictDialog", c, false);
        Label(conflict, "TextConflict", "THIS PART CONFLICTS WITH:");
        GameObject waiting = Ui("WaitingPanel", c, false);
        Label(waiting, "TextWaiting", "CONNECTING TO STORE...");
        GameObject noItems = Ui("NoItemsPanel", c, false);
        Label(noItems, "TextNoItems", "NO OWNED PARTS IN THIS CATEGORY");
        // In workshop mode the conditional yields null for RestorePurchasesButton, and Btn is
        // never called, so no restore button object exists at all.
        Wire(c.AddComponent<ShopManager>(), "WorkshopMode", workshop, "itemPrefab", Prefabs.ShopItem, "categoryPrefab", Prefabs.ShopCategory,
            "itemPanel", List(c, "ItemScrollView", "ItemPanel").transform, "BackButton", Btn(c, "ButtonBack", "BACK"),
            "RestorePurchasesButton", workshop ? null : Btn(c, "ButtonRestorePurchases", "RESTORE PURCHASES"),
            "workshopNoItemsPanel", noItems.transform, "workshopGoToStoreButton", Btn(noItems, "ButtonGoToStore", "GO TO STORE"),
            "okDialog", ok, "purchasingDialog", purchasing, "waitingPanel", waiting, "waitingCancelButton", Btn(waiting, "ButtonCancelWaiting", "CANCEL"),
            "suggestRestoringDialog", new ShopManager.SuggestRestoringDialog { dialog = restore,
                cancelRestoringButton = Btn(restore, "ButtonCancelRestore", "CANCEL"), doRestoringButton = Btn(restore, "ButtonRestore", "RESTORE") },
            "itemConflictDialog", new ShopManager.ItemConflictDialog { conflictDialog = conflict,
                conflictingItemsText = Label(conflict, "TextConflictingItems"), conflictOkButton = Btn(conflict, "ButtonConflictOk", "OK") },
            "LeftArrow", Arrow(c, "ArrowLeft", true).GetComponent<Button>(), "RightArrow", Arrow(c, "ArrowRight", true).GetComponent<Button>());
        // Only the item shop gets a PurchaseManager object; in the workshop the scene has none.
        if (!workshop) Obj("PurchaseManager").AddComponent<PurchaseManager>();
    }

    // Track layout: a ring road of radius R around the origin, driven counter-clockwise from the start line at
    // angle 0 (the car starts just before it, facing +z), checkpoints at 90, 180 and 270 degrees.
    public const float R = 100f;
    /// <summary>
    /// Converts an angle in degrees to a point on the ring at height y, with x = R·cos and z =
    /// R·sin. So 0° gives (100, y, 0), 90° gives (0, y, 100) and 180° gives (-100, y, 0).
    /// </summary>
    public static Vector3 OnRing(float degrees, float y = 0f)
    {
        double a = degrees * Math.PI / 180.0;
        return new Vector3(R * (float)Math.Cos(a), y, R * (float)Math.Sin(a));
    }

    static void Track()
    {
        // Track hangs under Terrain, so the start point, the road and the triggers are all below
        // the terrain root.
        GameObject terrain = Obj("Terrain");
        terrain.AddComponent<Terrain>();
        terrain.AddComponent<TerrainCollider>();
        GameObject track = Obj("Track", terrain);
        // The car start sits on the ring at x = R, half a metre up and 5 m short of the start line
        // at z = 0. Driving along +z therefore crosses the line.
        GameObject start = Obj("CarStartPosition", track, R, 0.5f, -5f);
        start.tag = "startPoint";

        GameObject road = Obj("Road", track);
        Mesh mesh = new Mesh();
        // There are two vertices per 9° step, across 41 steps from 0° to 360° inclusive, so the
        // last pair lands on the first and closes the ring. Each pair is the centre point scaled
        // to radius 94 and 106, giving a 12 m road; e.g. k = 10 gives (0, 0, 94) and (0, 0, 106).
        Vector3[] v = new Vector3[2 * 41];
        for (int k = 0; k <= 40; k++)
        {
            Vector3 p = OnRing(k * 9f);
            v[2 * k] = p * ((R - 6f) / R);
            v[2 * k + 1] = p * ((R + 6f) / R);
        }
        mesh.vertices = v;
        road.AddComponent<MeshFilter>().mesh = mesh;
        road.AddComponent<MeshRenderer>();
        road.AddComponent<MeshCollider>();

        // The start line trigger at angle 0, (100, 1, 0), is the only LapTimerTrigger and is set
        // to Both. The checkpoints at 90°, 180° and 270° are told apart only by name and by the
        // Checkpoint tag.
        Trigger(track, "StartLine", 0f).AddComponent<LapTimerTrigger>().TriggerType = LapTimerTrigger.TriggerTypes.Both;
        for (int i = 1; i <= 3; i++)
        {
            GameObject cp = Trigger(track, "Checkpoint" + i, i * 90f);
            cp.tag = "Checkpoint";
            cp.AddComponent<TrackCheckpoint>();
        }

        // The car camera starts 3 m up and 7 m behind the car start, at (100, 3, -12).
        GameObject carCam = Obj("Main Camera", null, R, 3f, -12f);
        carCam.AddComponent<Camera>();
        carCam.AddComponent<OrbitCamera>();
        // The top-down camera hangs 150 m above the origin, pitched 90° to look straight down at
        // the ring.
        GameObject trackCam = Obj("TrackCamera", null, 0, 150f, 0);
        trackCam.transform.rotation = Quaternion.Euler(90f, 0, 0);
        Camera top = trackCam.AddComponent<Camera>();
        top.orthographicSize = 120f; // 1 screen pixel = 1/3 m at 720 px height: the whole ring fits
        trackCam.AddComponent<Rigidbody>();
        // The camera may move within ±150 on x and z, which is 44 m past the road's outer edge at
        // radius 106.
        Wire(trackCam.AddComponent<ControllableTopDown>(), "cameraPositionLimiter", new ControllableTopDown.CameraPositionLimiter { Limit = true, MinX = -150f, MaxX = 150f, MinZ = -150f, MaxZ = 150f });

        // Awake order as the scripts need it: TrackManager finds CameraManager; CarSelector spawns the car and
        // hands it to UserInterface and CameraManager; CarRecorder reads the spawned car in Start.
        GameObject gso = Obj("GeneralScriptsObject");
        gso.AddComponent<TrackManager>();
        Wire(gso.AddComponent<CameraManager>(), "carCamera", carCam.GetComponent<Camera>(), "trackCamera", trackCam.GetComponent<Camera>());
        gso.AddComponent<LapInfoViewer>();
        gso.AddComponent<HUDFPS>();
        gso.AddComponent<FramerateScaler>();
        // Resources.Load gives null for a missing asset and the as cast gives null for a wrong
        // type, so the skin can be null. One skin fills both fields.
        GUISkin skin = Resources.Load("GUI/GUIButtons/MenuBarIconBase") as GUISkin;
        Wire(gso.AddComponent<UserInterface>(), "guiSkin", skin, "dialogSkin", skin);
        gso.AddComponent<CarSelector>();
        gso.AddComponent<CarRecorder>();
    }

    static GameObject Trigger(GameObject parent, string name, float degrees)
    {
        // Triggers stand 1 m above the road centreline; the caller adds scripts and tags to the
        // returned object.
        Vector3 p = OnRing(degrees, 1f);
        GameObject go = Obj(name, parent, p.x, p.y, p.z);
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go;
    }
}
