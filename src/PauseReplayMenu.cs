/*
 * Pause menu shown during a replay, with the same time scale freeze as the race pause menu but no
 * settings button. Restart resets the timer and the race, puts the car back at its start and
 * restarts the recorder's replay before closing the menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PauseReplayMenu : MonoBehaviour
{
    TrackManager trackManager;
    UserInterface ui;
    public Button CloseBtn, RestartBtn, TrackSelectBtn;

    void Start()
    {
        trackManager = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>();
        ui = GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>();
        CloseBtn.onClick.AddListener(() => { closeMenuClick(); });
        RestartBtn.onClick.AddListener(() => { restartReplayClick(); });
        TrackSelectBtn.onClick.AddListener(() => { trackSelectClick(); });

    }

    void Update()
    {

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

    void restartReplayClick()
    {
        GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().ResetRace();

        var car = GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCarScript();

        trackManager.resetTimer();
        trackManager.ResetRace();
        car.resetCarPosition();
        // The running replay is stopped before a new one starts, and this happens after the car
        // has been put back at its start position.
        car.Recorder.StopReplay();
        car.Recorder.StartReplay(0.1f);

        closeMenuClick();
    }

    void trackSelectClick()
    {
        TrackInfoFunctions.ActiveTrack = null;
        Application.LoadLevel(GameStateManager.TRACK_SELECT_MENU);
    }

    void closeMenuClick()
    {
        if (ui.DrivingUI) {
            ui.ShowDrivingUI();
        }
        // Closing restores the driving UI only when ui.DrivingUI tests true. It then hides the
        // parent, and that hiding restores the time scale.
        this.transform.parent.gameObject.SetActive(false);
    }
}
