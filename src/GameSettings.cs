/// <summary>
/// The player's settings, loaded once from the stored settings file and written back by Save.
/// </summary>
public class GameSettings {

    public enum ControlMethods {
        KeyboardOrGamepad, TiltSteerTouchGas, TouchGasSliderSteer, ScreenHalvesSteering, SteeringWheel
    }

    private const string SettingsPath = "/StoredData/Settings.xml";
    private static GameSettings settings;

    public ControlMethods ControlMethod;
    public bool ControlMethodSet;
    public string PlayerOnlineName;
    public bool SoundMuted;
    public float SteerSensitivity = 1f;

    public static GameSettings Settings {
        get {
            if (settings == null) {
                settings = UtilsIOS.LoadSettings(SettingsPath);
            }
            return settings;
        }
    }

    public void Save() {
        UtilsIOS.SaveSettings(SettingsPath, this);
    }
}
