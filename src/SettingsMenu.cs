using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings panel. The slider works in tenths of the stored sensitivity: a stored 0.5 shows as 5.
/// </summary>
public class SettingsMenu : MonoBehaviour {
	[SerializeField] private Toggle muteSoundToggle;
	[SerializeField] private Button okButton;
	[SerializeField] private Slider sensitivitySlider;
	[SerializeField] private bool exitToMain;
	
	// Use this for initialization
	void Start () {
		okButton.onClick.AddListener(() => {
			closeMenuClick();
		});
		sensitivitySlider.value = GameSettings.Settings.SteerSensitivity * 10;
		muteSoundToggle.isOn = GameSettings.Settings.SoundMuted;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	private void closeMenuClick() {
		// Save values
		GameSettings.Settings.SteerSensitivity = sensitivitySlider.value / 10;
		GameSettings.Settings.SoundMuted = muteSoundToggle.isOn;
		GameSettings.Settings.Save();

		// Need to exit rather than transition
		if (exitToMain) {
			Application.LoadLevel(GameStateManager.MAIN_MENU);
		} else {
			// Settings menu just closed, simply hide it
			gameObject.SetActive(false);
		}
	}
}
