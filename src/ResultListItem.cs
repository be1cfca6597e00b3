/*
 * One row of a results list: SetResultInfo fills in the ranking, the result text and an optional
 * player name, and SetReplay or DisableReplay sets up the replay button. Highlight makes Update
 * blink the texts between two colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultListItem : MonoBehaviour {

    [SerializeField]
    Text RankingText, ResultText;
    [SerializeField]
    Button ReplayButton;
    [SerializeField]
    Text PlayerNameText;

    bool highlight;
    Color highlightColor1, highlightColor2;

    public void SetReplay(string path)
    {
        Debug.Log("Found replay at " + path);

        // The replay file is loaded only on click. If Replay.Load returns one, it is handed to
        // GameStateManager and the active track's scene is loaded. Each call to SetReplay adds
        // another listener.
        ReplayButton.onClick.AddListener(() => {
            Replay replay = Replay.Load(path);
            if (replay != null) {
                GameStateManager.Instance.StartTrackWithReplay = replay;
                Application.LoadLevel(TrackInfoFunctions.ActiveTrack.TrackId);

            }
        });
    }

    public void DisableReplay()
    {
        ReplayButton.gameObject.SetActive(false);
    }

    public void SetResultInfo(TrackResult result)
    {
        RankingText.text = result.Ranking+".";
        ResultText.text = result.ToString();
        if (PlayerNameText != null) {
            PlayerNameText.text = result.PlayerName.ToUpper();
        }
    }

    public void Highlight(Color Color1, Color Color2)
    {
        highlight = true;
        highlightColor1 = Color1;
        highlightColor2 = Color2;
    }

    // Use this for initialization
    void Start () {
	    if (ReplayButton != null)
        {
        }
	}
	
	// Update is called once per frame
	void Update () {
        if (highlight) {
            // PingPong moves the blend factor from 0 to 1 and back, one round trip every 2 / 1.3
            // seconds, about 1.54 seconds.
            ResultText.color = Color.Lerp(highlightColor1, highlightColor2, Mathf.PingPong(Time.time * 1.3f, 1));
            RankingText.color = Color.Lerp(highlightColor1, highlightColor2, Mathf.PingPong(Time.time * 1.3f, 1));
            if (PlayerNameText != null) {
                PlayerNameText.color = Color.Lerp(highlightColor1, highlightColor2, Mathf.PingPong(Time.time * 1.3f, 1));
            }
        }
	}
}
