/*
 * Fills the loading screen's two labels from shared game state: the active track's name in upper
 * case, and the car series, chosen by the tuned-car flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    
    [SerializeField] private Text LoadingText;
    [SerializeField] private Text SeriesText;

	// Use this for initialization
	void Start () {
        // Both a car and a track must be set; otherwise both labels keep the text they have in the
        // scene.
        if (GameStateManager.Instance.SelectedCar != null && TrackInfoFunctions.ActiveTrack != null)
        {
            LoadingText.text = "LOADING " + TrackInfoFunctions.ActiveTrack.Name.ToUpper() + "...";
            if (GameStateManager.Instance.PlayWithTweakedCar)
            {
                SeriesText.text = "TUNED CAR SERIES";
            }
            else
            {
                SeriesText.text = "NORMAL CAR SERIES";
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
