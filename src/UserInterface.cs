/*
 * Runs the in-race interface: Start finds the car, track manager and lap viewer, builds the menu
 * bars and instantiates the pause menu and dashboard prefabs, and Update and OnGUI then read those
 * fields, so Start must have run before either. Button handlers move the player between car view
 * (dashboard and touch controls) and track view (lap overlays, trail and sector buttons). Pause,
 * replay-pause, results and steering-help objects are created from prefabs on first use and
 * afterwards only toggled active. Their active flags gate both OnGUI drawing and the time scale
 * set in Update, and DrivingUI records which view is current so that closing a menu restores the
 * matching UI.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UserInterface : MonoBehaviour {

    public GUISkin guiSkin;
    public GUISkin dialogSkin;
    [HideInInspector]
    public GameObject car;
    private CarController carScript;
    private TrackManager trackManager;
    private bool inputOverGUI = false;

    [HideInInspector]
    public bool DrivingUI = true; //On screen, driving, controls

    private bool buttonBarVisible = true;

    /// <summary>
    /// Captured from the static native resolution when the instance is created, so it holds 800 by
    /// 480 unless those statics change first; it is the layout space passed to
    /// GUIHelper.rectForCenter for the off-track reset button.
    /// </summary>
    private float[] res = new float[] { NativeHorizontalResolution, NativeVerticalResolution };

    [HideInInspector]
    //Automatically set to true or false by OnScreenCarControls
    public bool inputOverOnScreenControl = false;

    [HideInInspector]
    public GameObject activeOnScreenControl;

    /// <summary>
    /// Width of the virtual layout space; GetGuiMatrix scales everything drawn in 800 by 480 units
    /// up or down to the real screen.
    /// </summary>
    [HideInInspector]
    public static float NativeHorizontalResolution = 800;
    [HideInInspector]
    public static float NativeVerticalResolution = 480;

    //Dialogs
    private Rect smallDialogRect;
    private Rect messageBoxRect;
    private Rect debugDialogRect;
    /// <summary>
    /// The enum values double as window IDs: checkModalWindows passes them to GUI.ModalWindow and
    /// showWindow casts the ID back to pick its contents.
    /// </summary>
    enum Dialogs { None = -1, DebugDialog = 4, GeneralMessageBox = 6 };
    private Dialogs showingDialog = Dialogs.None;

    //State variable for main menu open status
    private bool menuVisible = false;

    //Various objects and menus
    private LapInfoViewer lapInfo;
    private UIMenuBar mainMenu, lapInfoMenu;
    private bool startedDrivingLastState;
    private MenuBarButton outOfTrackResetRaceButton;
    private float needleRotation;
    private float kMHneedleRotation;
    private float smoothedNeedleRotation;
    private GameObject pauseMenuObject;
    private GameObject pauseReplayMenuObject;
    private GameObject resultsMenuObject;
    private GameObject raceInfoUIObject;
    private GameObject steeringHelpUIObject;
    private GameObject carDashboardObject;
    private GameObject firstTimeControlSelectionMenuObject;

    void Start() {
        car = GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCar();
        carScript = car.GetComponent<CarController>();
        trackManager = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>();
        lapInfo = GameObject.Find("GeneralScriptsObject").GetComponent<LapInfoViewer>();

        // With the 800 by 480 layout this gives x = (800 - 370) / 2 = 215 and y = (480 - 440) / 2
        // = 20, a 350 by 440 dialog.
        debugDialogRect = new Rect((NativeHorizontalResolution - 370f) / 2f, (NativeVerticalResolution - 440f) / 2f, 350, 440);

        //Main menu
        mainMenu = new UIMenuBar(this, new Vector2(0, 0)); //Creates a top menu for global input. It's empty when created
        mainMenu.AddButton(MenuBarButton.ButtonTypes.Menu);
        mainMenu.AddButton(MenuBarButton.ButtonTypes.ResetRace);
        mainMenu.AddButton(MenuBarButton.ButtonTypes.ViewTrack);

        //The Reset race button shown by OnGUI when the user has driving off track for 2 secs.
        outOfTrackResetRaceButton = new MenuBarButton(GUIHelper.rectForCenter(res, 0, -110, 100, 100, GUIHelper.Centers.Middle), new GUIContent(), MenuBarButton.ButtonTypes.ResetRace, false);

        //Lap info menu
        lapInfoMenu = new UIMenuBar(this, new Vector2(0, mainMenu.GetBarHeight())); //Creates a top menu for lap info. It's empty when created

        // Created once and kept inactive; Update, OnGUI and MenuButtonPress read its activeSelf
        // every frame, so it must exist before they run.
        pauseMenuObject = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/" + "PauseMenuObject"));
        pauseMenuObject.name = "PauseMenuObject";
        pauseMenuObject.SetActive(false);
        carDashboardObject = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/" + "CarDashboard"));
        carDashboardObject.name = "CarDashboard";

        // Until a control method has been chosen the dashboard stays hidden and the selection menu
        // is shown; OnGUI returns early while that menu is active.
        if (!GameSettings.Settings.ControlMethodSet) {
            carDashboardObject.SetActive(false);
            firstTimeControlSelectionMenuObject = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/" + "ControlSelectionMenuObject"));
            firstTimeControlSelectionMenuObject.name = "ControlSelectionMenuObject";
        }
    }

    // Update is called once per frame
    void Update() {
        // The result is discarded here.
        touchingUIControl();

        // Only the normal pause menu counts; while the replay pause menu is open menuVisible stays
        // false and the key checks below still set the time scale.
        menuVisible = pauseMenuObject.activeSelf;

        if (menuVisible) { //Set timescale to 1 if no menus are visible (all menus set timescale to 0 when shown)
        } else if (Input.GetKey("z")) {
            // Holding z runs the game at 5% speed for as long as the key is down.
            Time.timeScale = 0.05f;
        } else if (Input.GetKey("x")) {
            // Holding x runs the game at triple speed.
            Time.timeScale = 3f;
        } else {
            Time.timeScale = 1f;
        }

        // Escape uses the same toggle as the on-screen menu button.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            MenuButtonPress();
        }
    }

    private void Awake() {
        // Awake runs before Start, so carScript is still null inside InitOnScreenCarControls here
        // and its started-driving check is skipped by the null test. Controls are not created when
        // the track starts with a replay or before a control method is set.
        if (GameStateManager.Instance.StartTrackWithReplay == null && GameSettings.Settings.ControlMethodSet) {
            InitOnScreenCarControls();
        }
    }

    /// <summary>
    /// Only the car references are swapped; startedDrivingLastState keeps its old value, so OnGUI
    /// compares the new car against the previous car's state.
    /// </summary>
    public void changeCar(GameObject newCar) {
        car = newCar;
        carScript = car.GetComponent<CarController>();
    }

    //Returns true if the user is touching any UIControl. Only works for mouse clicks on desktop.
    public bool touchingUIControl() {
        //Note: We must either use OnMouseEnter/Exit if we want touchingUIControl() to detect events   
        //(since that unity function is only called once when the mouse enters/leaves a GUI element) or check for mouse clicks she GUI position directly

        if (GUIUtility.hotControl > 0 || inputOverGUI || inputOverOnScreenControl)
            return true;

        return false;
    }

    /// <summary>
    /// Maps the 800 by 480 layout onto the real screen; on a 1280 by 720 screen the scale is 1.6
    /// horizontally and 1.5 vertically.
    /// </summary>
    public Matrix4x4 GetGuiMatrix() {
        return Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity,
         new Vector3(Screen.width / NativeHorizontalResolution, Screen.height / NativeVerticalResolution, 1));


    }

    void OnGUI() {
        // Nothing is drawn while the pause, results or control-selection menu is active, including
        // the reset button and menu bars.
        if (pauseMenuObject.activeSelf || (resultsMenuObject != null && resultsMenuObject.activeSelf) || (firstTimeControlSelectionMenuObject != null && firstTimeControlSelectionMenuObject.activeSelf)) {
            return;
        }

        // The first mouse press outside a menu dismisses the steering help overlay.
        if (steeringHelpUIObject != null && steeringHelpUIObject.activeSelf && !menuVisible && Input.GetMouseButtonDown(0)) {
            steeringHelpUIObject.SetActive(false);
        }

        //The menu bars are laid out 1280 wide: here we find the height for that width by calculating the aspect ratio
        float aspectRatio = (float)Screen.height / (float)Screen.width;
        // The bars keep a 1280-wide layout with the screen's aspect ratio, so both scale factors
        // equal Screen.width / 1280; on 1920 by 1080 the height is 720 and the scale is 1.5 on
        // each axis.
        float menuBarVerticalResolution = 1280 * aspectRatio;
        GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity,
                              new Vector3(Screen.width / 1280f, Screen.height / menuBarVerticalResolution, 1));

        if (buttonBarVisible) {
            mainMenu.DrawGUI();
            lapInfoMenu.DrawGUI();
        }

        // Everything after the bars is drawn in the 800 by 480 layout space.
        GUI.matrix = GetGuiMatrix();
        GUI.skin = guiSkin;

        // Touch-control updates apply only in car view, when the track camera is off.
        if (!menuVisible && trackManager.CamManager.trackCamera.enabled == false) {
            updateOnScreenCarControls();
        }

        // Edge detection on startedDriving: only a change since the last check acts, and only
        // while the button bar is visible.
        if (buttonBarVisible && carScript != null && startedDrivingLastState != carScript.startedDriving) {
            startedDrivingLastState = car.GetComponent<CarController>().startedDriving;
            if (startedDrivingLastState) {
                // Once driving starts the view-track button disappears and LastLapTime is zeroed,
                // which makes showAllLapInfo and ShowLapInfoButtons treat the lap as not
                // completed.
                mainMenu.RemoveButton(MenuBarButton.ButtonTypes.ViewTrack);
                trackManager.LastLapTime = 0;
            } else {
                // When the car stops driving the view-track button comes back.
                mainMenu.AddButton(MenuBarButton.ButtonTypes.ViewTrack);
            }
        }

        // Modal dialogs are drawn after the bars, with the 800 by 480 matrix set above still in
        // effect.
        checkModalWindows();

        if (carScript.OutOfTrackTimer >= 2f && !menuVisible) { //Reset race; user has driven off track for more than 2 secs
            if (carScript.Recorder == null || !carScript.Recorder.Playing) { //But don't allow the player to drive off track and retstart a race when watching replays
                // DrawButton returns true on the frame the button is pressed; the race is reset
                // first, then the car is placed back.
                if (outOfTrackResetRaceButton.DrawButton()) {
                    trackManager.ResetRace();
                    carScript.resetCarPosition();
                }
            }
        }
    }

    public void MenuButtonPress() {
        // Escape or the menu button toggles whichever pause menu is open. Closing a pause menu in
        // the car view shows the dashboard hidden when it opened, and the normal one also restores
        // the touch controls that were destroyed then.
        if (pauseMenuObject != null && pauseMenuObject.activeSelf) {
            if (DrivingUI) {
                InitOnScreenCarControls();
                ShowDrivingUI();
            }
            pauseMenuObject.SetActive(false);
        } else if (pauseReplayMenuObject != null && pauseReplayMenuObject.activeSelf) {
            if (DrivingUI) {
                ShowDrivingUI();
            }
            pauseReplayMenuObject.SetActive(false);
        } else {
            // During replay playback a separate replay pause menu is shown and the touch controls
            // are left in place.
            if (carScript.Recorder != null && carScript.Recorder.Playing) {
                if (pauseReplayMenuObject == null) {
                    pauseReplayMenuObject = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/" + "PauseReplayMenuObject"));
                    pauseReplayMenuObject.name = "PauseReplayMenuObject";
                }
                pauseReplayMenuObject.SetActive(true);

            } else {
                pauseMenuObject.SetActive(true);
                // The normal pause menu destroys the touch controls; closing it recreates them
                // through InitOnScreenCarControls.
                DestroyOnScreenControls();
            }
            // The dashboard is hidden whichever pause menu opened.
            HideDrivingUI();
        }
    }

    /// <summary>
    /// The track camera's enabled flag decides the current view; returning to car view recreates
    /// the controls that SwitchToTrackView destroyed.
    /// </summary>
    public void ViewTrackButtonPress() {
        if (trackManager.CamManager.trackCamera.enabled) {
            SwitchToCarView();
            InitOnScreenCarControls();
        } else {
            SwitchToTrackView();
        }
    }
    /// <summary>
    /// This does not create touch controls; callers that need them call InitOnScreenCarControls
    /// afterwards.
    /// </summary>
    public void SwitchToCarView() {
        trackManager.CamManager.switchCamera(true);
        trackManager.setLastTrailVisibility(false);
        hideAllLapInfo();
        DrivingUI = true;

        // Clears the track-view buttons added by ShowLapInfoButtons so they are not duplicated on
        // the next switch.
        lapInfoMenu.RemoveAllButtons();

        ShowDrivingUI();
    }
    public void SwitchToTrackView() {
        trackManager.CamManager.switchCamera(false);
        trackManager.setLastTrailVisibility(true);
        // Best sector times are loaded before showAllLapInfo colors the sectors.
        TrackInfoFunctions.ActiveTrack.GetBestSectorTimes();
        showAllLapInfo();
        DestroyOnScreenControls();
        DrivingUI = false;

        ShowLapInfoButtons();

        HideDrivingUI();
    }
    /// <summary>
    /// The sectors button is always added; the trail button needs a recorded trail and the
    /// checkpoints button needs a completed lap, that is LastLapTime above zero.
    /// </summary>
    public void ShowLapInfoButtons() {
        if (trackManager.lastCarTrail != null) {
            lapInfoMenu.AddButton(MenuBarButton.ButtonTypes.ShowTrail);
        }
        lapInfoMenu.AddButton(MenuBarButton.ButtonTypes.ShowSectors);
        if (lapInfo != null && trackManager.LastLapTime > 0) {
            lapInfoMenu.AddButton(MenuBarButton.ButtonTypes.ShowCheckpoints);
        }
    }

    /// <summary>
    /// Toggles on the viewer's own visibility flag, so pressing twice restores the original state.
    /// </summary>
    public void SectorButtonPress() {
        if (lapInfo.SectorsVisible) {
            lapInfo.UncolorTrackSectors();
        } else {
            lapInfo.ColorTrackSectors();
        }
    }
    /// <summary>
    /// Checkpoint times and the total time are shown or removed together, keyed on
    /// CheckpointTimesVisible.
    /// </summary>
    public void CheckpointsButtonPress() {
        if (lapInfo.CheckpointTimesVisible) {
            lapInfo.destroyCheckpointTimes();
            lapInfo.destroyTotalTime();
        } else {
            lapInfo.drawCheckpointTimes();
            lapInfo.drawTotalTime();
        }
    }
    public void CarCameraChangeButtonPress() {
        trackManager.CamManager.switchCarView();
    }
    /// <summary>
    /// The track manager and active car script are looked up again here instead of using the cached
    /// fields, so the car currently selected is the one reset.
    /// </summary>
    public void ResetButtonPress() {
        GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().ResetRace();
        GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCarScript().resetCarPosition();
        if (trackManager.CamManager.trackCamera.enabled) {
            SwitchToCarView();
            InitOnScreenCarControls();
        }
    }
    public void TrailButtonPress() {
        trackManager.setLastTrailVisibility(!trackManager.lastCarTrailVisible);
    }

    private void checkModalWindows() {
        //Directs key input to the modal window so that the player can't drive while for example typing in a message
        //Handles code that requires continous polling for key input while a modal is active
        switch (showingDialog) {
            case Dialogs.DebugDialog:
                GUI.skin = dialogSkin;
                // The dialog's enum value is its window ID and showWindow fills in its contents
                // each OnGUI pass.
                GUI.ModalWindow((int)showingDialog, debugDialogRect, showWindow, "Debug");
                break;
            case Dialogs.None:
                break;
            default:
                break;
        }
    }

    // Make the contents of the window
    void showWindow(int windowID) { //This only shows GUI elements (the windows) but doesn't do any input checks (for example, are the user still showing the results ecc).
        switch ((Dialogs)windowID) {
            case Dialogs.DebugDialog:
                GUILayout.Label("Graphics quality (0 = lowest, 5 = highest)");

                if (GUILayout.Button("Quality: " + QualitySettings.GetQualityLevel(), GUILayout.Width(200), GUILayout.Height(40))) {
                    int quality = QualitySettings.GetQualityLevel();
                    // Each press steps the level up by one and wraps from 5 back to 0, e.g. 3
                    // becomes 4 and 5 becomes 0.
                    if (quality == 5)
                        quality = 0;
                    else
                        quality++;

                    QualitySettings.SetQualityLevel(quality, true); //So you can only set the quality level to - 1; a stupid way of allowing the player to only set the level instead of slider
                }

                GUILayout.Label("Pixel light count: " + QualitySettings.pixelLightCount);
                // The slider returns a float that the cast truncates, so 2.7 becomes 2 lights; the
                // value is written back on every GUI pass.
                QualitySettings.pixelLightCount = (int)GUILayout.HorizontalSlider(QualitySettings.pixelLightCount, 0, 5);

                if (GUILayout.Button("Hide/show car model", GUILayout.Width(200), GUILayout.Height(35))) {
                    // CarSelector is read from this same GameObject; the chassis model's
                    // visibility decides the new state for both the chassis model and the wheel
                    // meshes.
                    if (gameObject.GetComponent<CarSelector>().getActiveCar().transform.FindChild("Chasis").FindChild("ChasisModel").gameObject.activeInHierarchy) {
                        gameObject.GetComponent<CarSelector>().getActiveCar().transform.FindChild("Chasis").FindChild("ChasisModel").gameObject.SetActive(false);
                        gameObject.GetComponent<CarSelector>().getActiveCar().transform.FindChild("Chasis").FindChild("WheelMeshes").gameObject.SetActive(false);
                    } else {
                        gameObject.GetComponent<CarSelector>().getActiveCar().transform.FindChild("Chasis").FindChild("ChasisModel").gameObject.SetActive(true);
                        gameObject.GetComponent<CarSelector>().getActiveCar().transform.FindChild("Chasis").FindChild("WheelMeshes").gameObject.SetActive(true);
                    }
                }

                // The sun button appears only if a light with that name exists, and its label
                // follows the light's current enabled state.
                if (GameObject.Find("Sun directional light") != null) { //Sunlight visibility
                    if (GameObject.Find("Sun directional light").GetComponent<Light>().enabled) {
                        if (GUILayout.Button("Disable sun", GUILayout.Width(200), GUILayout.Height(35))) {
                            GameObject.Find("Sun directional light").GetComponent<Light>().enabled = false;
                        }
                    }
                    else {
                        if (GUILayout.Button("Enable sun", GUILayout.Width(200), GUILayout.Height(35))) {
                            GameObject.Find("Sun directional light").GetComponent<Light>().enabled = true;
                        }
                    }
                }

                // These toggles write straight into the car script's debug flags on every pass
                // while the dialog is open.
                carScript.debugFullTractionOutsideTrack = GUILayout.Toggle(carScript.debugFullTractionOutsideTrack, "Full traction outside of track");
                carScript.debugDontStopCarOutsideTrack = GUILayout.Toggle(carScript.debugDontStopCarOutsideTrack, "Don't add drag outside of track");

                if (GUILayout.Button("Reset this track results")) {
                    TrackInfoFunctions.ActiveTrack.ResetResults();
                }

                // The group sits 55 units above the dialog's bottom edge; the button rects inside
                // it are relative to the group.
                GUI.BeginGroup(new Rect(40, debugDialogRect.height - 55, debugDialogRect.width - 80, 45));
                if (GUI.Button(new Rect(10, 0, 100, 45), "Car debug")) {
                    carScript.carDebugVisible = !carScript.carDebugVisible;
                }
                if (GUI.Button(new Rect(120, 0, 100, 45), "Close")) {
                    // Setting None makes checkModalWindows stop drawing the dialog on the next
                    // pass.
                    showingDialog = Dialogs.None;
                }
                GUI.EndGroup();
                break;
        }
    }

    /// <summary>
    /// Resets the timer, race and car position, then restores the bar, touch controls and
    /// dashboard.
    /// </summary>
    public void DriveAgain() {
        trackManager.resetTimer();
        trackManager.ResetRace();
        carScript.resetCarPosition();
        buttonBarVisible = true;
        InitOnScreenCarControls();
        ShowDrivingUI();
    }
    /// <summary>
    /// Resets the timer and car position but not the race, then enters track view.
    /// </summary>
    public void ViewTrack() {
        trackManager.resetTimer();
        carScript.resetCarPosition();
        buttonBarVisible = true;
        inputOverGUI = false;
        SwitchToTrackView();
    }

    /// <summary>
    /// Hides the steering help as soon as the car starts driving.
    /// </summary>
    void updateOnScreenCarControls() {
        if (carScript.startedDriving && steeringHelpUIObject != null && steeringHelpUIObject.activeSelf) {
            steeringHelpUIObject.SetActive(false);
        }
    }

    //Instanciates (and initializes) on screen car control, but only if they are not already active
    public void InitOnScreenCarControls() {
        // The help object is created once and reused on later calls.
        if (steeringHelpUIObject == null) {
            steeringHelpUIObject = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/" + "SteeringHelpUIObject"));
            steeringHelpUIObject.name = "SteeringHelpUIObject";
        }
        steeringHelpUIObject.SetActive(true);
        Text uiText = steeringHelpUIObject.GetComponentInChildren<Text>();
        // Cleared so that when no branch below sets a text, as with keyboard or gamepad, the check
        // at the end hides the help.
        uiText.text = string.Empty;

        bool useScreenSizeControls = false;
        // When the DPI is reported as zero or less, the screen-size prefab variants are used
        // instead of the DPI-based ones.
        if (Screen.dpi <= 0) {
            useScreenSizeControls = true;
            Debug.Log("Screen DPI not available. Using fallback controls");
        }

        GameSettings.ControlMethods cm = GameSettings.Settings.ControlMethod;

        // Keyboard or gamepad needs no on-screen prefab or help text.
        if(cm == GameSettings.ControlMethods.KeyboardOrGamepad) {
        } else if (cm == GameSettings.ControlMethods.ScreenHalvesSteering) {
            GameObject go;
            if (useScreenSizeControls) {
                go = (GameObject)Instantiate(Resources.Load("Prefabs/OnScreenControls/" + "SmallerVirtualPedalsScreenSize"));
            } else {
                go = (GameObject)Instantiate(Resources.Load("Prefabs/OnScreenControls/" + "SmallerVirtualPedals"));
            }
            uiText.text = "The car will drive at full throttle. Steer by touching the arrows in the lower coners of the screen. Brake by touching anywhere.\n\nStart by tapping anywhere on the screen.";
            go.name = "VirtualPedals";
            activeOnScreenControl = go;
            // Each control prefab is parented under the general scripts object and stored as
            // activeOnScreenControl so DestroyOnScreenControls can remove it.
            go.transform.parent = GameObject.Find("GeneralScriptsObject").transform;
        } else if (cm == GameSettings.ControlMethods.TouchGasSliderSteer) {
            GameObject go;
            if (useScreenSizeControls) {
                go = (GameObject)Instantiate(Resources.Load("Prefabs/OnScreenControls/" + "TouchGasSliderSteerScreenSize"));

            } else {
                go = (GameObject)Instantiate(Resources.Load("Prefabs/OnScreenControls/" + "TouchGasSliderSteer"));
            }
            go.name = "TouchGasSliderSteer";
            CanvasScaler cs = go.GetComponent<CanvasScaler>();

            activeOnScreenControl = go;
            go.transform.parent = GameObject.Find("GeneralScriptsObject").transform;
            uiText.text = "Steer by touching or sliding your finger on the steer area at the lower left corner of the screen. Accelerate and brake by moving up or down the slider in the lower right corner of the screen.";
        } else if (cm == GameSettings.ControlMethods.TiltSteerTouchGas) {
            GameObject go;
            if (useScreenSizeControls) {
                go = (GameObject)Instantiate(Resources.Load("Prefabs/OnScreenControls/" + "TouchGasScreenSize"));
            } else {
                go = (GameObject)Instantiate(Resources.Load("Prefabs/OnScreenControls/" + "TouchGas"));
            }
            go.name = "TouchGas";
            activeOnScreenControl = go;
            go.transform.parent = GameObject.Find("GeneralScriptsObject").transform;
            uiText.text = "Steer by tilting the device left or right. Accelerate and brake by moving up or down the slider in the lower right corner of the screen.";
        }

        // The help stays hidden once driving has started or when no help text was set; otherwise
        // it is shown in upper case.
        if((carScript != null && carScript.startedDriving)|| uiText.text == null || uiText.text.Length == 0) {
            steeringHelpUIObject.SetActive(false);
        } else {
            uiText.text = uiText.text.ToUpper();
        }
    }
    /// <summary>
    /// Unity destroys the object at the end of the frame; the field is not cleared, but the
    /// destroyed object then compares equal to null.
    /// </summary>
    public void DestroyOnScreenControls() {
        if (activeOnScreenControl != null) {
            Destroy(activeOnScreenControl);
        }
        if (steeringHelpUIObject != null && steeringHelpUIObject.activeSelf) {
            steeringHelpUIObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only runs after a completed lap (LastLapTime above zero); the lap time in milliseconds is
    /// formatted for the race info panel, which is created on first use.
    /// </summary>
    void showAllLapInfo() {
        if (lapInfo != null && trackManager.LastLapTime > 0) {
            lapInfo.drawCheckpointTimes();
            lapInfo.ColorTrackSectors();
            lapInfo.drawTotalTime();
            if(raceInfoUIObject == null) {
                raceInfoUIObject = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/" + "RaceInfoUIObject"));
                raceInfoUIObject.name = "RaceInfoUIObject";
            }
            raceInfoUIObject.SetActive(true);
            raceInfoUIObject.GetComponent<UIRaceResults>().SetRaceInfo(Utils.getFormattedTimeFromMs(trackManager.LastLapTime));
        }
    }
    /// <summary>
    /// The race info panel is deactivated, not destroyed, so later calls reuse it.
    /// </summary>
    void hideAllLapInfo() {
        if (lapInfo != null) {
            lapInfo.UncolorTrackSectors();
            lapInfo.destroyCheckpointTimes();
            lapInfo.destroySectorTimes();
            lapInfo.destroyTotalTime();
            if (raceInfoUIObject != null) {
                raceInfoUIObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Creates the race info panel on demand, since a sector can be selected before any lap info
    /// has been shown.
    /// </summary>
    public void ShowSectorInfo(SectorResult sr) {
        if (raceInfoUIObject == null) {
            raceInfoUIObject = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/" + "RaceInfoUIObject"));
            raceInfoUIObject.name = "RaceInfoUIObject";
        }
        raceInfoUIObject.SetActive(true);
        raceInfoUIObject.GetComponent<UIRaceResults>().SetSectorInfo(sr);
    }

    /// <summary>
    /// Does nothing if the race info panel was never created.
    /// </summary>
    public void HideSectorInfo() {
        if (raceInfoUIObject != null) {
            raceInfoUIObject.GetComponent<UIRaceResults>().HideSectorInfo();
        }
    }
    /// <summary>
    /// Completed and invalidly completed races show the results menu and remove the touch controls;
    /// a finished replay shows the replay pause menu; the dashboard is hidden in every case,
    /// including other states.
    /// </summary>
    public void RaceFinished(TrackManager.RaceStates state) {
        if(state == TrackManager.RaceStates.Completed || state == TrackManager.RaceStates.CompletedInvalidly) {
            if (resultsMenuObject == null) {
                resultsMenuObject = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/" + "ResultsMenuObject"));
                resultsMenuObject.name = "ResultsMenuObject";
            }
            resultsMenuObject.SetActive(true);
            DestroyOnScreenControls();
        } else if(state == TrackManager.RaceStates.ReplayCompleted) {
            if (pauseReplayMenuObject == null) {
                pauseReplayMenuObject = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/" + "PauseReplayMenuObject"));
                pauseReplayMenuObject.name = "PauseReplayMenuObject";
            }
            pauseReplayMenuObject.SetActive(true);
        }
        HideDrivingUI();
    }
    /// <summary>
    /// Safe to call before Start has created the dashboard, since the null check skips it.
    /// </summary>
    public void HideDrivingUI() {
        if (carDashboardObject != null) {
            carDashboardObject.SetActive(false);
        }
    }
    public void ShowDrivingUI() {
        if (carDashboardObject != null) {
            carDashboardObject.SetActive(true);
        }
    }

}
