/*
 * Stores and reads one track's local lap results and best sector times as XML files under
 * StoredData/Results/<TrackId>_results, and decides whether a track is unlocked from its place in
 * TrackInfoFunctions.AllTracks. Lap results are read once into a cache sorted by time, and the
 * query methods filter and trim that list. saveTrackTime and the reset methods set the cache to
 * null so the next read reloads from disk. Sector times are read from disk on every call.
 * saveSectorTimes merges incoming times with the stored ones and keeps the faster time for each
 * car and sector pair. Best online sector times come from an OnlineResultsConnection handler that
 * replaces TrackBestSectorResults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class TrackInfo
{
    /// <summary>
    /// Lazily filled cache behind TrackOfflineResults, kept sorted by ascending time; null means it
    /// must be read again from disk.
    /// </summary>
    private List<TrackResult> trackOfflineResults;
    public List<SectorResult> TrackBestSectorResults = new List<SectorResult>();

    // Use this for initialization
    public TrackInfo(string name, string id, bool alwaysUnlocked, int onlineId = -1)
    {
        TrackId = id;
        Name = name;
        AlwaysUnlocked = alwaysUnlocked;
        TrackOnlineId = onlineId;
    }

    public string TrackId;

    public string Name;

    public bool AlwaysUnlocked;

    public int TrackOnlineId;

    public List<TrackResult> TrackOfflineResults
    {
        get
        {
            // The file is only read on first access or after a save or reset has set the cache to
            // null.
            if (trackOfflineResults == null)
            {
                trackOfflineResults = getTrackResults();
            }

            return trackOfflineResults;
        }
    }

    public Sprite getThumbnail()
    {
        // Looks for a sprite named "<TrackId>_thumb" in Resources/Track and uses the shared
        // placeholder when none exists.
        Sprite thumb = Resources.Load<Sprite>("Track/" + TrackId + "_thumb");

        if (thumb == null)
        {
            thumb = Resources.Load<Sprite>("Track/thumbnail_missing");
        }

        return thumb;
    }

    public TrackResult GetBestResult(int carId = -1)
    {
        // Because the cached list is sorted ascending, taking one entry gives the fastest lap; for
        // example carId 3 filters to that car's laps and keeps only the first.
        List<TrackResult> results = GetTopResults(carId, 1);

        if (results == null || results.Count == 0)
        {
            return null;
        }

        return results[0];
    }

    /// <summary>
    /// A carId below zero means all cars, and a number of 0 means no limit.
    /// </summary>
    public List<TrackResult> GetTopResults(int carId = -1, int number = 0)
    {
        List<TrackResult> results = new List<TrackResult>();

        if (carId >= 0)
        {
            results = TrackOfflineResults.FindAll(obj => obj.CarId == carId);
        }
        else
        {
            // With no car filter this is the cache itself, so with number 0 the caller gets the
            // shared list rather than a copy.
            results = TrackOfflineResults;
        }

        if (results.Count > 0)
        {
            if (number == 0)
            {
                return results;
            }

            results = results.Take(number).ToList();

            return results;
        }

        return new List<TrackResult>();
    }

    public bool isUnlocked()
    {
        // A track counts as unlocked when it is always unlocked or when the track before it in
        // AllTracks has at least one stored lap result.
        int trackIndex = TrackInfoFunctions.AllTracks.IndexOf(this);

        if (AlwaysUnlocked)
        {
            return true;
        }

        if (TrackInfoFunctions.AllTracks[trackIndex - 1].GetTopResults().Count > 0)
        {
            return true;
        }

        return false;
    }

    public TrackInfo GetNextTrack()
    {
        int index = TrackInfoFunctions.AllTracks.IndexOf(this);

        if (index < TrackInfoFunctions.AllTracks.Count - 1)
        {
            return TrackInfoFunctions.AllTracks[index + 1];
        }

        return null;
    }
	
    private XDocument loadResultsXML()
    {
        // If the loaded document has no root element, a "tracktimes" root is added so that Root is
        // not null for the callers.
        XDocument resultFile = Utils.loadXML("/StoredData/Results/" + TrackId + "_results" + "/results.xml");

		if(!resultFile.Elements().Any())
		{
			resultFile.Add(new XElement("tracktimes"));
		}

        return resultFile;
    }
	
    public void saveTrackTime(float time, int carId, string replayPath = null)
    {
        XDocument results = loadResultsXML();
        XElement root = results.Root;

        XElement resultElem = new XElement("result");
        XElement timeElem = new XElement("time");
        // Written as whole milliseconds, the form getTrackResults reads back with int.Parse.
        timeElem.Value = Mathf.RoundToInt(time).ToString();
        resultElem.Add(timeElem);
        XElement carIdElem = new XElement("car_id");
        carIdElem.Value = carId.ToString();
        resultElem.Add(carIdElem);

        if (replayPath != null)
        {
            XElement replayPathElem = new XElement("replay_path");
            replayPathElem.Value = replayPath;
            resultElem.Add(replayPathElem);
        }

        // The whole document is reloaded, appended to and written back, so earlier results are
        // kept.
        root.Add(resultElem);

        Utils.saveXML("/StoredData/Results/" + TrackId + "_results" + "/results.xml", results);

        // Drops the cache so that the next TrackOfflineResults read includes the new lap in sorted
        // order.
        trackOfflineResults = null;
    }
	
    public List<TrackResult> getTrackResults()
    {
        XDocument resultFile = loadResultsXML();
        XElement root = resultFile.Root;

        IEnumerable<XElement> results = root.Descendants("result");

        List<TrackResult> trackResults = new List<TrackResult>();

        foreach (XElement resultElem in results)
        {
            // A result with a missing child keeps these defaults of time 0 and car -1, and
            // int.Parse throws on a value that is not numeric.
            int time = 0;
            int carId = -1;
            string replayPath = null;

            foreach (XElement child in resultElem.Elements())
            {
                if (child.Name == "time")
                {
                    time = int.Parse(child.Value);
                }

                if (child.Name == "car_id")
                {
                    carId = int.Parse(child.Value);
                }

                if (child.Name == "replay_path")
                {
                    replayPath = child.Value;
                }
            }

            trackResults.Add(new TrackResult(time, carId, replayPath));
        }

        if (trackResults.Count > 1)
        {
            // OrderBy is a stable sort, so laps with equal times keep their order from the file.
            trackResults = trackResults.OrderBy(obj => obj.ResultTime).ToList();
        }

        return trackResults;
    }

    private XDocument loadSectorTimesXML()
    {
        XDocument sectorTimesFile = Utils.loadXML("/StoredData/Results/" + TrackId + "_results" + "/sector_results.xml");

        if (!sectorTimesFile.Elements().Any())
        {
			sectorTimesFile.Add(new XElement("sector_results"));
        }

        return sectorTimesFile;
    }

    public List<SectorResult> getSectorResults()
    {
        XDocument sectorResults = loadSectorTimesXML();
        XElement root = sectorResults.Root;

        // Unlike the lap file, this file is read fresh on every call; nothing caches it.
        IEnumerable<XElement> results = root.Descendants("result");

        List<SectorResult> sectorResultList = new List<SectorResult>();

        foreach (XElement resultElem in results)
        {
            int time = 0;
            int carId = -1;
            int sectorId = -1;

            foreach (XElement child in resultElem.Elements())
            {
                if (child.Name == "time")
                {
                    time = int.Parse(child.Value);
                }

                if (child.Name == "car_id")
                {
                    carId = int.Parse(child.Value);
                }

                if (child.Name == "sector_id")
                {
                    sectorId = int.Parse(child.Value);
                }
            }

            sectorResultList.Add(new SectorResult(TrackId, time, sectorId, carId));
        }

        return sectorResultList;
    }

    public List<SectorResult> getSectorResults(int carId)
    {
        return getSectorResults().FindAll(obj => obj.CarId == carId).ToList();
    }

    public SectorResult getSectorResult(int sectorId, int carId)
    {
        // Returns null when that car has no stored time for that sector.
        return getSectorResults().Find(obj => obj.CarId == carId && obj.SectorId == sectorId);
    }

    public void saveSectorTimes(List<SectorResult> sectorResults)
    {
        List<SectorResult> newResults = new List<SectorResult>();
        List<SectorResult> existingResults = getSectorResults();

        foreach (SectorResult result in sectorResults)
        {
            // Pairs each incoming time with the stored one for the same car and sector; for
            // example, stored 15000 and new 14200 keeps 14200, and on a tie the stored entry
            // stays.
            SectorResult existingResult = existingResults.Find(obj => obj.CarId == result.CarId && obj.SectorId == result.SectorId);

            if (existingResult != null && existingResult.SectorTime <= result.SectorTime)
            {
                newResults.Add(existingResult);
            }
            else
            {
                newResults.Add(result);
            }

            if (existingResult != null)
            {
                // Removing matched entries leaves only the unmatched stored ones, which are
                // appended unchanged below, so no pair appears twice.
                existingResults.Remove(existingResult);
            }
        }

        newResults.AddRange(existingResults);

        // The file is rebuilt from the merged list rather than appended to.
        var store = new XDocument();
		XElement root = new XElement("sector_results");

		foreach (SectorResult result in newResults)
		{
			XElement resultElem = new XElement("result");
			
			XElement sectorIdElem = new XElement("sector_id");
			sectorIdElem.Value = result.SectorId.ToString();
			resultElem.Add(sectorIdElem);

			XElement timeElem = new XElement("time");
			timeElem.Value = result.SectorTime.ToString();
			resultElem.Add(timeElem);

			XElement carIdElem = new XElement("car_id");
			carIdElem.Value = result.CarId.ToString();
			resultElem.Add(carIdElem);

			root.Add(resultElem);
		}

		store.Add(root);

        Utils.saveXML("/StoredData/Results/" + TrackId + "_results" + "/sector_results.xml", store, true);

        trackOfflineResults = null;
    }

    /// <summary>
    /// Deletes the sector file, the lap results file and a "&lt;TrackId&gt;_results.xml" file one
    /// level up, each only if it exists, and drops the cached results.
    /// </summary>
    public void ResetResults()
    {
        // Reset sector times
        if (File.Exists(Application.persistentDataPath + "/StoredData/Results/" + TrackId + "_results" + "/sector_results.xml"))
        {
            File.Delete(Application.persistentDataPath + "/StoredData/Results/" + TrackId + "_results" + "/sector_results.xml");
        }

        // Reset times
        if (File.Exists(Application.persistentDataPath + "/StoredData/Results/" + TrackId + "_results" + "/results.xml"))
        {
            File.Delete(Application.persistentDataPath + "/StoredData/Results/" + TrackId + "_results" + "/results.xml");
        }

        if (File.Exists(Application.persistentDataPath + "/StoredData/Results/" + TrackId + "_results.xml"))
        {
            File.Delete(Application.persistentDataPath + "/StoredData/Results/" + TrackId + "_results.xml");
        }

        trackOfflineResults = null;
    }
    public void GetBestSectorTimes()
    {
        // Uses the active track's online id and the selected car; a track with no online id just
        // gets an empty list.
        if (TrackInfoFunctions.ActiveTrack.TrackOnlineId >= 0)
        {
            OnlineResultsConnection conn = new OnlineResultsConnection();
            conn.GetSectorResultsCompleted += (sender, e) =>
            {
                if (e == null)
                {
                    throw new UnityException("No response from API");
                }

                var results = e as GetSectorResultsResponseArgs;

                // The list is replaced only when this handler runs, so it keeps its previous
                // contents until then.
                this.TrackBestSectorResults = results.Results;
            };

            try
            {
                conn.GetTopSectorResults(TrackInfoFunctions.ActiveTrack.TrackOnlineId, GameStateManager.Instance.SelectedCar.IdToUse);
            }
            catch (Exception ex)
            {
                // Only exceptions raised while starting the request are caught here; the exception
                // thrown inside the handler is not.
                Debug.LogError(ex.ToString());
            }
        }
        else
        {
            TrackBestSectorResults = new List<SectorResult>();
        }
    }
}
