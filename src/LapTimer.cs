using UnityEngine;
using UnityEngine.UI;

public class LapTimer : MonoBehaviour {

    [SerializeField]
    private Text LapTimeText;

    private TrackManager trackManager;

	// Use this for initialization
	void Start ()
    {
        trackManager = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>();
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// Runs once per physics step, using the TrackManager looked up in Start.
    /// </summary>
    private void FixedUpdate()
    {
        LapTimeText.text = Utils.getFormattedTimeFromMs(trackManager.CurrentLapElapsedTime);
    }
}
