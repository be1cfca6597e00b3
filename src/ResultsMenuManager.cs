using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

/// <summary>
/// Results screen for the active track. Runs in two modes: track-select mode, which shows local or
/// online tables and starts the race, and after-race mode, which overlays a running race and lets
/// the player send the last lap.
/// </summary>
public class ResultsMenuManager : MonoBehaviour {

	[SerializeField] private Button Play;
	[SerializeField] private Button Back;
	public bool Online;
	[SerializeField] private GameObject OfflineMenu;
	[SerializeField] private GameObject OnlineMenu;
	[SerializeField] private Button LocalScoresButton;
	[SerializeField] private Button GlobalScoresButton;
	[SerializeField] private Button ViewTrackButton;
	[SerializeField] private Button NextTrackButton;
	[SerializeField] private Image LocalScoresSelectedImage;
	[SerializeField] private Image GlobalScoresSelectedImage;
	[SerializeField] private Text TitleText;

	// Results menu after drive (special mode, some features disabled)
	[SerializeField] private bool AfterRaceMode;
	[SerializeField] private GameObject CompletedPanel;
	[SerializeField] private GameObject InvalidCompletPanel;
	[SerializeField] private Text CompletedTimeText;
	[SerializeField] private Text CompletedRankingText;
	[SerializeField] private GameObject SendResultPanel;
	[SerializeField] private InputField NameInput;
	[SerializeField] private GameObject InvalidNameText;
	[SerializeField] private GameObject SendingText;
	[SerializeField] private Button SendResultButton;
	[SerializeField] private Button CancelSendButton;
	/// <summary>
	/// Set from the send callback on a worker thread; -1 means nothing to highlight.
	/// </summary>
	[HideInInspector] public int OnlineHighlightId = -1;
	[HideInInspector] public int OfflineHighlightId = -1;
	/// <summary>
	/// Written by the send callback off the main thread and consumed in Update, because UI objects
	/// may only be touched on the main thread.
	/// </summary>
	bool sendResultsShouldClose;

	/// <summary>
	/// Cached ranking lines per view, so switching tabs shows the text that belongs to the visible
	/// table.
	/// </summary>
	string onlineRankingText = string.Empty;
	string offlineRankingText = string.Empty;

	void Start () {
		Play.onClick.AddListener(() => {
			if (AfterRaceMode) {
				// Just close this panel, that will leave the race in progress ongoing
				GameObject.Find("GeneralScriptsObject")
					.GetComponent<UserInterface>().DriveAgain();
				// The parent object is destroyed, so every listener added here goes with it; the
				// race scene stays loaded.
				Destroy(transform.parent.gameObject);
			} else {
				// Track selected, but still on the results screen, go!
				GameObject loadingScreen = Instantiate(Resources.Load("GUI/UIPrefabs/LoadingScreen")) as GameObject;
				Application.LoadLevel(TrackInfoFunctions.ActiveTrack.TrackId);
			}
		});
		
		Back.onClick.AddListener(() => {
			// reset - not in a race
			TrackInfoFunctions.ActiveTrack = null;
			Application.LoadLevel(GameStateManager.TRACK_SELECT_MENU);
		});
		
		LocalScoresButton.onClick.AddListener(() => {
			SwitchView(false);
		});
		
		GlobalScoresButton.onClick.AddListener(() => {
			SwitchView(true);
		});

		if (NextTrackButton != null) {
			NextTrackButton.onClick.AddListener (() => {
				playNextTrack ();
			});
		}

		// Assumes ActiveTrack is set here; Back and Escape clear it only while leaving this scene.
		if (TrackInfoFunctions.ActiveTrack.GetNextTrack () == null) {
			if (NextTrackButton != null) {
				NextTrackButton.interactable = false;
			}
		} else if (!TrackInfoFunctions.ActiveTrack.GetNextTrack ().isUnlocked ()) {
			if (NextTrackButton != null) {
				NextTrackButton.interactable = false;
			}
		}
		
		// Enable after drive buttons if needed
		if (AfterRaceMode) {
			if (SendResultButton != null) {
				SendResultButton.onClick.AddListener (() => {
						SendResult ();
				});
			}

			if (CancelSendButton != null) {
				CancelSendButton.onClick.AddListener (() => {
						CancelSend ();
				});
			}

			if (ViewTrackButton != null) {
				ViewTrackButton.onClick.AddListener (() => {
						GameObject.Find("GeneralScriptsObject")
							.GetComponent<UserInterface> ().ViewTrack ();
						Destroy (transform.parent.gameObject);
				});
			}
		} else {
			// The title is only built outside after-race mode, and only when both car and track
			// are known.
			if (TitleText != null && GameStateManager.Instance.SelectedCar != null && TrackInfoFunctions.ActiveTrack != null) {
				TitleText.text = GameStateManager.Instance.SelectedCar.Name.ToUpper () + " + " + TrackInfoFunctions.ActiveTrack.Name.ToUpper () + "";

				if (GameStateManager.Instance.PlayWithTweakedCar) {
					TitleText.text = "TUNED " + TitleText.text;
				} else {
					TitleText.text = "NON-TUNED " + TitleText.text;
				}
			}

			// Applies the inspector value of Online, so the initial tab comes from the scene
			// setup.
			SwitchView (Online);
		}
	}

	void Update() {
		if (sendResultsShouldClose) {
			SendResultPanel.SetActive(false);
			sendResultsShouldClose = false;
		}
		
		// The ranking arrives from the online table asynchronously. It is read once and then
		// cleared, so this block runs once per highlighted result instead of every frame.
		if (AfterRaceMode && OnlineMenu != null && OnlineMenu.activeSelf 
			    && OnlineMenu.GetComponentInChildren<ResultsMenu>().HighlightedResult != null) {
			// Sets this up here as update needs to be done on main thread
			string ordinalSuffix = Utils.OrdinalSuffix(OnlineMenu.GetComponentInChildren<ResultsMenu>().HighlightedResult.Ranking);
			CompletedRankingText.text = "YOU RANKED " + OnlineMenu.GetComponentInChildren<ResultsMenu>().HighlightedResult.Ranking + ordinalSuffix;
			OnlineMenu.GetComponentInChildren<ResultsMenu>().HighlightedResult = null;
			onlineRankingText = CompletedRankingText.text;
		}
		
		// Runs every frame and overrides any text set elsewhere with the cached string for the
		// current view. An empty cache blanks the label.
		if (CompletedRankingText != null) {
			if (Online) {
				CompletedRankingText.text = onlineRankingText;
			} else {
				CompletedRankingText.text = offlineRankingText;
			}
		}

		// Return to track select if escape is pressed
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (!AfterRaceMode) {
				TrackInfoFunctions.ActiveTrack = null;
				Application.LoadLevel(GameStateManager.TRACK_SELECT_MENU);
			} else {
				GameObject.Find("GeneralScriptsObject")
					.GetComponent<UserInterface>().DriveAgain();
				Destroy(transform.parent.gameObject);
			}
		}
	}

	/// <summary>
	/// Runs each time the panel is shown, so the ranking is recomputed for every completed lap.
	/// </summary>
	void OnEnable () {
		if (AfterRaceMode) {
			// Post race panels - update display of ranking etc
			TrackManager tm = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>();
			
			// Completed / stopped button
			if (tm.RaceState == TrackManager.RaceStates.Completed) {

				// If we have have saved name from previous use, set it in input
				if (GameSettings.Settings.PlayerOnlineName != null && GameSettings.Settings.PlayerOnlineName.Length >= 3) {
					NameInput.text = GameSettings.Settings.PlayerOnlineName;
				}

				CompletedPanel.SetActive(true);
				InvalidCompletPanel.SetActive(false);
				CompletedTimeText.text = Utils.getFormattedTimeFromMs(tm.LastLapTime);
				// Worked out whichever table is shown, so switching to the local one finds it.
				// Finds the lap by exact time match among this car's results; a lap that is not
				// there (FindIndex gives -1) gets no ranking.
				OfflineHighlightId = TrackInfoFunctions.ActiveTrack.GetTopResults(GameStateManager.Instance.SelectedCar.IdToUse).FindIndex(
					obj => obj.ResultTime == tm.getLastLapTimeInMs()
					);
				
				string ordinalSuffix = Utils.OrdinalSuffix(OfflineHighlightId + 1);
				CompletedRankingText.text = OfflineHighlightId < 0 ? string.Empty : "YOU RANKED " + ((OfflineHighlightId + 1)) + ordinalSuffix;
				offlineRankingText = CompletedRankingText.text;
			} else if (tm.RaceState == TrackManager.RaceStates.CompletedInvalidly) {
				CompletedPanel.SetActive(false);
				InvalidCompletPanel.SetActive(true);
				
				// Hide send panel, if left open
				SendResultPanel.SetActive(false);
			}
		} 		
	}

	/// <summary>
	/// Toggles the view: the button for the view already shown is hidden and the other one is
	/// shown, so only the switch away is clickable.
	/// </summary>
	public void SwitchView(bool online) {
		Online = online;
		if (Online) {
			OfflineMenu.SetActive(false);
			OnlineMenu.SetActive(true);
			GlobalScoresSelectedImage.gameObject.SetActive(true);
			LocalScoresSelectedImage.gameObject.SetActive(false);
			GlobalScoresButton.gameObject.SetActive(false);
			LocalScoresButton.gameObject.SetActive(true);
		} else {
			OfflineMenu.SetActive(true);
			OnlineMenu.SetActive(false);
			GlobalScoresSelectedImage.gameObject.SetActive(false);
			LocalScoresSelectedImage.gameObject.SetActive(true);
			GlobalScoresButton.gameObject.SetActive(true);
			LocalScoresButton.gameObject.SetActive(false);
		}
	}

	public void CancelSend() {
		SendResultPanel.SetActive(false);
	}
	
	public void SendResult() {
		
		// Names must have at least 3 characters; "ab" is rejected, "abc" is accepted.
		if (NameInput.text.Length <= 2) {
			InvalidNameText.SetActive(true);
		} else {
			// Save name
			string sendName = NameInput.text;
			InvalidNameText.SetActive(false);
			SendingText.SetActive(true);
			// Input and button stay hidden after sending. Nothing here re-enables them, so a
			// second send needs the panel rebuilt.
			NameInput.gameObject.SetActive(false);
			SendResultButton.enabled = false;
			SendResultButton.interactable = false;
			
			GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().SendLastLapResult(sendName).SendResultCompleted += 
				new EventHandler((sender, e) => {
				// We're on another thread - can't do updates here
				if (e != null) {
					SendResultResponseArgs args = e as SendResultResponseArgs;
					if (args.Status == 0) {
						Debug.Log ("Send result ok");
						OnlineHighlightId = args.Id;
						
						// Flag to close - done in update so we do it in main thread
						sendResultsShouldClose = true;
					} else {
						Debug.Log ("Send result failed " + args.Status);
						OnlineHighlightId = -1;
						sendResultsShouldClose = true;
					}
				}
			});

			// Done in this thread but separately after so there isn't a locking clash
			// Necessary in case app loses connection or is closed before results
			// are back - can at least resend next time
			GameSettings.Settings.PlayerOnlineName = NameInput.text;
			GameSettings.Settings.Save ();
		}
	}
	
	/// <summary>
	/// Loads the next track only if it exists and is unlocked. Otherwise it just logs why and stays
	/// on this screen.
	/// </summary>
	private void playNextTrack() {
		TrackInfo nextTrack = TrackInfoFunctions.ActiveTrack.GetNextTrack();
		if (nextTrack != null && nextTrack.isUnlocked()) {
			TrackInfoFunctions.ActiveTrack = nextTrack;
			Debug.Log("Loading next track " + nextTrack.Name);
			GameObject loadingScreen = Instantiate(Resources.Load("GUI/UIPrefabs/LoadingScreen")) as GameObject;
			Application.LoadLevel(TrackInfoFunctions.ActiveTrack.TrackId);
		} else if (nextTrack == null) {
			Debug.Log ("No next track available");
		} else if (!nextTrack.isUnlocked ()) {
			Debug.Log ("Next track is not unlocked");
		}
	}
}
