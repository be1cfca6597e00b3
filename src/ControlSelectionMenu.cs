/*
 * Lets the player choose a control method, store it in the shared GameSettings.Settings object and
 * see which one is selected. Start wires four of the buttons to click handlers, and each handler
 * passes its method to changeControls. changeControls writes the setting, saves it and calls
 * updateActiveImage. updateActiveImage redraws the indicator objects and the optional description
 * text from the stored method. The optional OK button confirms the choice, hands over to the
 * driving UI and hides the menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ControlSelectionMenu : MonoBehaviour {

    [SerializeField]
    private Button KeyboardBtn, TouchBtn, TiltTouchGasBtn, ScreenHalvesBtn;

    [SerializeField]
    private GameObject TiltSteerActive, TouchSteerActive, ScreenHalvesSteerActive;

    /// <summary>
    /// Groups the widgets used only for first-time selection; either field may be left unassigned,
    /// and the code checks each one for null before using it.
    /// </summary>
    [System.Serializable]
    public  class FirstTimeSelectionElements
    {
        public Button OkButton;
        public Text SelectedDescriptionText;
    }

    [SerializeField]
    private FirstTimeSelectionElements firstTimeSelectionElements;

    private void Start()
    {
        KeyboardBtn.onClick.AddListener(() => keyboardControlClick());
        TouchBtn.onClick.AddListener(() => touchSteerClick());
        ScreenHalvesBtn.onClick.AddListener(() => screenHalvesSteeringClick());
        TiltTouchGasBtn.onClick.AddListener(() => tiltSteerTouchGasClick());
        // The OK button is optional, so a listener is added only when one is assigned.
        if(firstTimeSelectionElements.OkButton != null) { firstTimeSelectionElements.OkButton.onClick.AddListener(() => closeMenuClick()); }

        // Draws the indicators from the saved setting at startup, so the menu shows the stored
        // choice before any click.
        updateActiveImage();
    }

    // Update is called once per frame
    void Update () {
	}

    void updateActiveImage()
    {
        // Only these four methods have a branch; any other value, such as SteeringWheel, leaves
        // the indicators and the text as they were.
        if(GameSettings.Settings.ControlMethod == GameSettings.ControlMethods.KeyboardOrGamepad)
        {
            if (firstTimeSelectionElements.SelectedDescriptionText != null)
            {
                firstTimeSelectionElements.SelectedDescriptionText.text = "KEYBOARD";
            }

            // Keyboard has no indicator object of its own, so all three are hidden.
            ScreenHalvesSteerActive.SetActive(false);
            TiltSteerActive.SetActive(false);
            TouchSteerActive.SetActive(false);
        }
        else if (GameSettings.Settings.ControlMethod == GameSettings.ControlMethods.TiltSteerTouchGas)
        {
            if (firstTimeSelectionElements.SelectedDescriptionText != null)
            {
                firstTimeSelectionElements.SelectedDescriptionText.text = "STEER BY TILTING THE DEVICE AND ACCELERATE BY TOUCHING A SLIDER ON THE SCREEN";
            }

            ScreenHalvesSteerActive.SetActive(false);
            TiltSteerActive.SetActive(true);
            TouchSteerActive.SetActive(false);
        }
        else if (GameSettings.Settings.ControlMethod == GameSettings.ControlMethods.TouchGasSliderSteer)
        {
            if (firstTimeSelectionElements.SelectedDescriptionText != null)
            {
                firstTimeSelectionElements.SelectedDescriptionText.text = "STEER AND ACCELERATE BY TOUCHING SLIDERS ON THE SCREEN";
            }

            ScreenHalvesSteerActive.SetActive(false);
            TiltSteerActive.SetActive(false);
            TouchSteerActive.SetActive(true);
        }
        else if (GameSettings.Settings.ControlMethod == GameSettings.ControlMethods.ScreenHalvesSteering)
        {
            if (firstTimeSelectionElements.SelectedDescriptionText != null)
            {
                firstTimeSelectionElements.SelectedDescriptionText.text = "STEER BY TOUCHING ARROWS AND BRAKE BY TOUCHING ANYWHERE ON THE SCREEN";
            }

            ScreenHalvesSteerActive.SetActive(true);
            TiltSteerActive.SetActive(false);
            TouchSteerActive.SetActive(false);
        }
    }

    // Button event handlers

    void keyboardControlClick()
    {
        changeControls(GameSettings.ControlMethods.KeyboardOrGamepad);
    }

    void touchSteerClick()
    {
        changeControls(GameSettings.ControlMethods.TouchGasSliderSteer);
    }

    void steeringWheelClick()
    {
        changeControls(GameSettings.ControlMethods.SteeringWheel);
    }

    void screenHalvesSteeringClick()
    {
        changeControls(GameSettings.ControlMethods.ScreenHalvesSteering);
    }

    void tiltSteerTouchGasClick()
    {
        changeControls(GameSettings.ControlMethods.TiltSteerTouchGas);
    }

    void closeMenuClick()
    {
        // The flag is set before Save so that the saved settings record that the player confirmed
        // a choice.
        GameSettings.Settings.ControlMethodSet = true;
        GameSettings.Settings.Save();

        // Needs an active object named GeneralScriptsObject that has a UserInterface component;
        // GameObject.Find returns null when no such object exists.
        var userInterface = GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>();
        userInterface.ShowDrivingUI();
        userInterface.InitOnScreenCarControls();
        // The menu hides itself only after the driving UI and the on-screen controls have been set
        // up.
        gameObject.SetActive(false);
    }

    void changeControls(GameSettings.ControlMethods method)
    {
        // Each click saves at once, so a choice is kept even if OK is never pressed; the
        // indicators are then refreshed to match.
        GameSettings.Settings.ControlMethod = method;
        Debug.Log("Changed conrol method to " + method);

        GameSettings.Settings.Save();

        updateActiveImage();
    }
}
