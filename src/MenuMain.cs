/*
 * Runs the main menu. Start records the first run time with StatisticsCollector, then wires four
 * buttons to load the car select, settings and info scenes or to quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuMain : MonoBehaviour {

    #region UIelements
    [SerializeField] private Button StartGameButton;
    [SerializeField] private Button SettingsButton;
    [SerializeField] private Button ExitButton;
    [SerializeField] private Button InfoButton;
    #endregion
    
    // Use this for initialization
    void Start ()
    {
        StatisticsCollector.SetFirstRunTime();

        // Button listeners
        StartGameButton.onClick.AddListener(()=>
        {
            // The play count rises only on this button, just before the car selection scene loads.
            StatisticsCollector.IncreasePlayCount();
            Application.LoadLevel(GameStateManager.CAR_SELECT_MENU);
        });

        SettingsButton.onClick.AddListener(()=>
        {
            Application.LoadLevel(GameStateManager.SETTINGS_MENU);
        });

        ExitButton.onClick.AddListener(()=>
        {
            // Application.Quit has no effect in the editor or in web builds.
            Application.Quit();
        });


        InfoButton.onClick.AddListener(() => 
        {
            Application.LoadLevel(GameStateManager.INFO_MENU);
        });
	}
	
	// Update is called once per frame
	void Update () {
	}   
}
