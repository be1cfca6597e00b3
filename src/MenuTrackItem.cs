/*
 * Drives one row of a track list. The owner calls SetInfo with a TrackInfo, which fills the name,
 * thumbnail and best time. It also makes the button set that track active and open the results
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTrackItem : MonoBehaviour
{
    #region UIelements
    [SerializeField] private Button SelectButton;
    [SerializeField] private Text NameText;
    [SerializeField] private Text BestTimeValueText;
    [SerializeField] private Image ThumbnailImage;   

    #endregion

    [HideInInspector] public TrackInfo track;

	// Use this for initialization
	void Start ()
    {    
	}

    public void SetInfo(TrackInfo info)
    {
        track = info;
         SelectButton.onClick.AddListener(()=>
         {
             TrackInfoFunctions.ActiveTrack = info;
             Application.LoadLevel(GameStateManager.TRACK_RESULTS_MENU);
         });

        if (track.isUnlocked())
        {
            ThumbnailImage.sprite = info.getThumbnail();
        }
        else
        {
            // Locked tracks get a lock icon and a non-interactable button, so the listener added
            // above never fires for them.
            ThumbnailImage.sprite = Resources.Load<Sprite>("Track/lock_icon");
            SelectButton.interactable = false;
        }

        NameText.text = track.Name.ToUpper();

        // A null result means no recorded time, so the label shows NOT COMPLETED.
        TrackResult bestTime = info.GetBestResult(-1);
        string bestTimeString = "NOT COMPLETED";
        if (bestTime != null)
            bestTimeString = bestTime.ToString().ToUpper();

        BestTimeValueText.text = bestTimeString;
    }
	
	// Update is called once per frame
	void Update ()
    {	
	}
}
