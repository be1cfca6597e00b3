/*
 * Pause menu for a race: while its object is enabled Time.timeScale is 0, and disabling or
 * destroying it sets the scale back to 1. Start finds TrackManager and UserInterface on
 * GeneralScriptsObject and binds the four buttons to close, restart, track select and settings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour {

    TrackManager trackManager;
    UserInterface ui;

    public Button CloseBtn, RestartBtn, TrackSelectBtn, SettingsBtn;

	void Start () {
        trackManager = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>();
        ui = GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>();
        CloseBtn.onClick.AddListener(() => { closeMenuClick(); });
        RestartBtn.onClick.AddListener(() => { restartRaceClick(); });
        TrackSelectBtn.onClick.AddListener(() => { trackSelectClick(); });
        SettingsBtn.onClick.AddListener(() => { openSettings(); });
    }

	void Update () {
	
	}

    void OnEnable()
    {
        Time.timeScale = 0;
    }

    void OnDisable()
    {
        Time.timeScale = 1;
    }

    void OnDestroy()
    {
        Time.timeScale = 1;
    }

    void restartRaceClick()
    {
        GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().ResetRace();
        // Restart resets the race state, moves the active car back, and returns from the track
        // camera to the car view before closing.
        GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCarScript().resetCarPosition();

        if (trackManager.CamManager.trackCamera.enabled) {
            ui.SwitchToCarView();
        }

        closeMenuClick();
    }

    void trackSelectClick()
    {
        // The active track is cleared before the track select scene loads.
        TrackInfoFunctions.ActiveTrack = null;
        Application.LoadLevel(GameStateManager.TRACK_SELECT_MENU);
    }

    void closeMenuClick()
    {
        if (ui.DrivingUI) {
            ui.ShowDrivingUI();
            ui.InitOnScreenCarControls();
            GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCarScript().LoadSettings();
        }
        // Hiding the parent also disables this component, and its OnDisable then restores the time
        // scale.
        this.transform.parent.gameObject.SetActive(false);
    }

    void openSettings()
    {
        GameObject sm = (GameObject)Instantiate(Resources.Load("GUI/UIPrefabs/SettingsMenuObject"));
        sm.name = "SettingsMenuObject";
    }
}
