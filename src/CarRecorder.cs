/*
 * Records and replays driving input for the active car. While recording, each physics step appends
 * the car's steer and motor inputs to a Replay. While playing, each step writes the next stored
 * pair back into the car, one pair per FixedUpdate. If GameStateManager holds a replay when the
 * track starts, it is taken, cleared from the manager and played after 1.3 seconds with player
 * input disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CarRecorder : MonoBehaviour {
    public CarController carController;
    bool recording = false;
    public bool Playing;
    int playPosition = 0;
    Replay replay;

    // Use this for initialization
    void Start () {
        // Needs a CarSelector on the same object that has already created its car, which
        // CarSelector does in Awake before this Start runs.
        carController = gameObject.GetComponent<CarSelector>().getActiveCarScript();
	    if(GameStateManager.Instance.StartTrackWithReplay != null)
	    {
	        replay = GameStateManager.Instance.StartTrackWithReplay;
	        // Cleared so that the same replay is not picked up again on the next track start.
	        GameStateManager.Instance.StartTrackWithReplay = null;
	        StartReplay(1.3f);
	    }
	}
	
	// Update is called once per frame
	void Update () {
	}

    void FixedUpdate()
    {
        // Playback takes priority, so recording and playback never both run in one step.
        if (Playing)
            ApplyValuesToCar();
        else if (recording)
            RecordValues();
    }

    public void StartRecording(string trackId, int carId)
    {
        replay = new Replay(trackId, carId);
        // Stores the ids of the items attached when recording starts, so the replay keeps the
        // car's setup.
        replay.CarModifierIds = CarItemsXmlFunctions.LoadAttachedModifiers(carId).Select(obj => obj.Id).ToList();
        recording = true;
    }

    public void RecordValues()
    {
        if(recording)
        {
            replay.SteerValues.Add(carController.steerInput);
            replay.EngineValues.Add(carController.motorInput);
        }
    }

    /// <summary>
    /// Returns the file name, or null when not saving or when there is no replay; the replay stays
    /// in memory until ResetRecording.
    /// </summary>
    public string StopRecording(bool save)
    {
        recording = false;

        string filename = null;
        if(replay != null && save)
        {
            filename = replay.Save();
            Debug.Log("Saved replay to " + filename);
        }
        return filename;
    }

    public void ResetRecording()
    {
        recording = false;
        replay = null;
    }

    public void ApplyValuesToCar()
    {
        if(replay != null && Playing)
        {
            // At the end the car keeps the last applied input.
            if (playPosition < replay.SteerValues.Count)
            {
                carController.steerInput = replay.SteerValues[playPosition];
                carController.motorInput = replay.EngineValues[playPosition];
                Debug.Log("Playing position " + (playPosition+1) + "/" + replay.SteerValues.Count + " values " + replay.SteerValues[playPosition] + "  " + replay.EngineValues[playPosition]);
                playPosition++;
            }
        }
    }

    public void StartReplay(float delay)
    {
        StartCoroutine(startReplay(delay));
    }

    IEnumerator startReplay(float delay)
    {
        carController.InputEnabled = false;
        GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>().DestroyOnScreenControls();
        // Player input and the on-screen controls are removed at once, but playback starts only
        // after the delay.
        yield return new WaitForSeconds(delay);
        Playing = true;
    }

    public void StopReplay()
    {
        carController.InputEnabled = true;
        Playing = false;
        // Rewinds so that a later StartReplay begins from the first sample.
        playPosition = 0;
    }

    void OnGUI()
    {
        // Scales GUI drawing from the native resolution to the current screen size.
        GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(Screen.width / UserInterface.NativeHorizontalResolution, Screen.height / UserInterface.NativeVerticalResolution, 1.0f));
    }
}
