/*
 * Fills the race result and sector result panels from times in milliseconds. SetRaceInfo shows the
 * total race time. SetSectorInfo chooses between the full sector panel and the panel used when no
 * lap time exists, and remembers which one it showed so that HideSectorInfo can hide it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIRaceResults : MonoBehaviour {

	[SerializeField]
	private GameObject raceInfoPanel;
	[SerializeField]
	private GameObject sectorInfoPanel;
	[SerializeField]
	private GameObject sectorInfoNoRacePanel;

	/// <summary>
	/// The sector panel shown last; it stays set after the panel is hidden, so HideSectorInfo has
	/// nothing to do only before the first shown result.
	/// </summary>
	private GameObject activePanel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetRaceInfo(String raceTimeString)
	{
		raceInfoPanel.SetActive(false);
		// An empty time string leaves the panel hidden, because it was deactivated just above.
		if(raceTimeString.Length > 0)
		{
			raceInfoPanel.SetActive(true);
			Text raceText = raceInfoPanel.transform.FindChild("TotalTimeValue").GetComponent<Text>();
			raceText.text = raceTimeString;
		}
	}
	public void HideRaceInfo()
	{
		raceInfoPanel.SetActive(false);
	}


	public void SetSectorInfo(SectorResult result)
	{
		// Both sector panels are hidden first, so a null result, or one with both times negative,
		// leaves nothing shown.
		sectorInfoPanel.SetActive(false);
		sectorInfoNoRacePanel.SetActive(false);
		if(result != null)
		{
			if(result.SectorTime < 0 && result.BestSectorTime < 0)
			{
				return;
			}

			String sectorTimeString = "-";
			String sectorBestTimeString = "-";


			// Only positive times are formatted; zero or negative times show "-".
			if(result != null && result.SectorTime > 0)
			{
				sectorTimeString = Utils.getFormattedTimeFromMs(result.SectorTime);
			}
			if(result != null && result.BestSectorTime > 0)
			{
				sectorBestTimeString = Utils.getFormattedTimeFromMs(result.BestSectorTime);
			}

			if(result.LastLapTime > 0)
			{
				activePanel = sectorInfoPanel;
			}
			else
			{
				activePanel = sectorInfoNoRacePanel;
			}

			activePanel.SetActive(true);

			Text headerText = activePanel.transform.FindChild("TextTitle").GetComponent<Text>();

			// Sector ids are shown one-based: id 0 is labelled "SECTOR 1".
			headerText.text = "SECTOR " + (result.SectorId + 1) + " INFO";

			Text sectorTimeText = activePanel.transform.FindChild("TextSectorPersonalValue").GetComponent<Text>();
			Text sectorBestTimeText = activePanel.transform.FindChild("TextSectorGlobalValue").GetComponent<Text>();

			sectorTimeText.text = sectorTimeString;
			sectorBestTimeText.text = sectorBestTimeString;

			if(result.LastLapTime > 0)
			{
				Text sectorLastTimeText = activePanel.transform.FindChild("TextSectorTimeValue").GetComponent<Text>();
				Text sectorAverageSpeedText = activePanel.transform.FindChild("TextSectorAvgSpeedValue").GetComponent<Text>();

				String sectorLastTimeString = String.Empty;
				String sectorAverageSpeedString = String.Empty;

				sectorLastTimeString = Utils.getFormattedTimeFromMs(result.LastLapTime);

				float sectorLapTimeInSeconds = result.LastLapTime / 1000f;
				// Example: a distance of 500 over 25000 ms gives 500 / 25 * 3.6 = 72, shown as
				// "72.0 KM/H".
				sectorAverageSpeedString = (result.LastLapDistance / sectorLapTimeInSeconds * 3.6).ToString("0.0") + " KM/H";

				sectorLastTimeText.text = sectorLastTimeString;
				sectorAverageSpeedText.text = sectorAverageSpeedString;
			}
		}
	}
	public void HideSectorInfo()
	{
		if(activePanel != null)
		{
			activePanel.SetActive(false);
		}
	}
}
