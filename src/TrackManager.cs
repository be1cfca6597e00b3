/*
 * Runs lap timing for a track scene and manages the car's trail. Update adds the frame time in
 * milliseconds while a lap is running. Start and finish triggers call startStopTimer to begin or
 * end a lap. Finishing a lap sets the race state from the replay and checkpoint status, stops any
 * recording, saves completed laps and sector times to the active TrackInfo, tells the car and the
 * UI, and drops the trail. A trail is created hidden under the car when a lap starts and is left
 * on the terrain when the lap ends. Only the last dropped trail is kept, and its visibility can be
 * switched.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class TrackManager : MonoBehaviour
{
    [HideInInspector]
    public int CurrentLapElapsedTime = 0;
    [HideInInspector]
    public int LastLapTime = 0;
    [HideInInspector]
    public bool LapStarted;
    
    [HideInInspector]
    public RaceStates RaceState;

    private GameObject carTrailRenderer;
    [HideInInspector]
    public GameObject lastCarTrail;
    [HideInInspector]
    public bool lastCarTrailVisible;

    public enum RaceStates
    {
        NotCompleted,
        Completed,
        CompletedInvalidly,
        ReplayCompleted
    }

    [HideInInspector]
    public CameraManager CamManager;

    public float OnTarmacSidewayFriction = 1.0f;
    public float OnTarmacForwardFriction = 0.1f;

    public float OnGravelSidewayFriction = 0.22f;
    public float OnGravelForwardFriction = 0.08f;
    
    // Use this for initialization
    void Awake ()
    {
        CamManager = gameObject.GetComponent<CameraManager>();
    }

    void Start()
    {
        if (GetComponent<HUDFPS>() != null) 
        {
            GetComponent<HUDFPS>().enabled = false;
        }

        if (GameStateManager.Instance.DevicePowerLevel == 1) // Turn off foliage if low spec
        {
            if (GameObject.Find("Terrain") != null)
            {
                Terrain terrain = GameObject.Find("Terrain").GetComponent<Terrain>();

                if (terrain != null)
                {
                    terrain.detailObjectDistance = 0;
                }
            }
        }
    }
	
    // Update is called once per frame
    void Update ()
    {
        // Update timer
        if (LapStarted)
        {
            // Timing is added per frame, so the lap time is accurate only to the frame length.
            CurrentLapElapsedTime += Utils.SecondsToMs(Time.deltaTime);
        }
    }

    public GameObject getActiveTrack()
    {
        return GameObject.Find("Terrain");
    }

    public GameObject getRoadMesh()
    {
        return GameObject.Find("Road");
    }

    public Vector3 getCarStartPosition()
    {
        // Assumes the hierarchy Terrain, then Track, then CarStartPosition; the rotation below
        // comes from a separately tagged object instead.
        return getActiveTrack().transform.FindChild("Track").transform.FindChild("CarStartPosition").position;
    }

    public Quaternion getCarStartRotation()
    {
        return GameObject.FindGameObjectWithTag("startPoint").transform.rotation;
    }

    public void startStopTimer(LapTimerTrigger.TriggerTypes triggererType)
    {
        // A Both trigger starts a stopped lap and finishes a running one, a StartLine only starts,
        // and a FinishLine only finishes; for example, crossing a FinishLine while no lap is
        // running does nothing.
        if (!LapStarted && triggererType != LapTimerTrigger.TriggerTypes.FinishLine)
        {
            lapStarted();
	    }
        else if (LapStarted && triggererType != LapTimerTrigger.TriggerTypes.StartLine)
        {
            lapFinished();
	    }
    }

    void lapStarted()
    {
        // Checkpoints are cleared at the start so that only visits during this lap count toward a
        // valid finish.
        resetAllCheckpointVisitedStatuses();

        Debug.Log("Timer start");
        LapStarted = true;
        RaceState = RaceStates.NotCompleted;
        CreateCarTrailRenderer();
    }
    void lapFinished()
    {
        if (GetComponent<CarSelector>().getActiveCarScript().Recorder != null &&
            GetComponent<CarSelector>().getActiveCarScript().Recorder.Playing)
        {
            // A lap driven by replay playback is marked ReplayCompleted whatever the checkpoints
            // say, so it is never saved as a result.
            RaceState = RaceStates.ReplayCompleted;
        }
        else
        {
            List<TrackCheckpoint> checkpoints = getCheckpoints();

            // When checkpoints exist, every one of them must be visited; for example, 4 of 5
            // visited gives CompletedInvalidly, and a track with no checkpoints always completes
            // validly.
            if (checkpoints.Count > 0 &&
                checkpoints.FindAll(obj => obj.Visited).Count < checkpoints.Count)
            {
                RaceState = RaceStates.CompletedInvalidly;
            }
            else
            {
                RaceState = RaceStates.Completed;
            }
        }

        Debug.Log("Timer stop");
        LapStarted = false;
        if (LastLapTime == 0)
        {
            Debug.Log("Lap completed in " + Utils.getFormattedTimeFromMs(CurrentLapElapsedTime));
        }
        else
        {
            Debug.Log("Lap completed in " + Utils.getFormattedTimeFromMs(CurrentLapElapsedTime) + ". Previous lap " +
                      Utils.getFormattedTimeFromMs(LastLapTime));
        }

        // CurrentLapElapsedTime is not reset here, so it keeps the finished time until resetTimer
        // is called.
        LastLapTime = CurrentLapElapsedTime;

        CarController car = GetComponent<CarSelector>().getActiveCarScript();
        string recordingPath = null;

        if (car.Recorder != null && !car.Recorder.Playing)
        {
            if (RaceState == RaceStates.Completed)
            {
                // Only a validly completed lap keeps its recording, and the returned path is
                // stored with the lap time.
                recordingPath = car.Recorder.StopRecording(true);
            }
            else
            {
                car.Recorder.StopRecording(false);
            }
        }

        if (RaceState == RaceStates.Completed)
        {
            if (TrackInfoFunctions.ActiveTrack != null)
            {
                int carId = GetComponent<CarSelector>().getActiveCarScript().CarInfo.IdToUse;

                Debug.Log("Saving result with car id " + carId);

                TrackInfoFunctions.ActiveTrack.saveTrackTime(LastLapTime, carId, recordingPath);
                // Sector times are saved after the lap time; saveSectorTimes keeps only
                // improvements for each sector.
                TrackInfoFunctions.ActiveTrack.saveSectorTimes(GetTrackSectorResults());
            }
        }

        GetComponent<CarSelector>().getActiveCarScript().RaceFinished(RaceState);
        GetComponent<UserInterface>().RaceFinished(RaceState);
        DropCarTrailRenderer();
    }

    public void resetTimer()
    {
        LapStarted = false;
        CurrentLapElapsedTime = 0;
        RaceState = RaceStates.NotCompleted;
    }

    public int getLastLapTimeInMs()
    {
        return LastLapTime;
    }

    public List<TrackCheckpoint> getCheckpoints()
    {
        // Entries for tagged objects that have no TrackCheckpoint component become null in the
        // list returned below.
        List<GameObject> checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint").ToList();
        Debug.Log("Checkpoints: " + checkpoints.Count);

        if (checkpoints == null || checkpoints.Count == 0)
        {
            return new List<TrackCheckpoint>();
        }
		
        List<TrackCheckpoint> checkpointObjects = checkpoints.Select(obj => obj.GetComponent<TrackCheckpoint>()).ToList();

        return checkpointObjects;
    }

    public void resetAllCheckpointVisitedStatuses()
    {
        List<TrackCheckpoint> checkpoints = getCheckpoints();

        foreach (TrackCheckpoint checkpoint in checkpoints)
        {
            checkpoint.Visited = false;
            checkpoint.CheckpointVisitTime = -1;
            checkpoint.DistanceDrivenAtCheckpoint = 0f;
	    }
    }

    public GameObject GetTrackTriggerLine(LapTimerTrigger.TriggerTypes type)
    {
        var lineObjIdentifier = "StartLine";

        if (type == LapTimerTrigger.TriggerTypes.FinishLine)
        {
            lineObjIdentifier = "EndLine";
        }

        // The line object is searched for in this order: a trigger of the exact type, then a Both
        // trigger, then a scene object named StartLine or EndLine; if none is found, it throws.
        var lt = FindObjectsOfType(typeof(LapTimerTrigger)) as LapTimerTrigger[];
        LapTimerTrigger timer = lt.ToList().Find(obj => obj.TriggerType == type);
        GameObject lineObj = null;

        if (timer == null)
        {
            timer = lt.ToList().Find(obj => obj.TriggerType == LapTimerTrigger.TriggerTypes.Both);
        }

        if (timer == null)
        {
            lineObj = GameObject.Find(lineObjIdentifier);
        }
        else
        {
            lineObj = timer.gameObject;
        }

        if (lineObj == null)
        {
            throw new UnityException("No " + type + " line found");
        }

        return lineObj;
    }

    // Turning on/off trail renderer

    public void CreateCarTrailRenderer()
    {
        Debug.Log("Create trail");
        lastCarTrailVisible = false;
        carTrailRenderer = (GameObject) Instantiate(Resources.Load("Prefabs/CarTrail"));
        // Parented to the car so the trail follows it during the lap, 0.6 units above its
        // position.
        carTrailRenderer.transform.parent = GetComponent<CarSelector>().getActiveCar().transform;

        Vector3 carPos = GetComponent<CarSelector>().getActiveCar().transform.position;
        carPos.y += 0.6f;

        carTrailRenderer.transform.position = carPos;

        Color alphaZero = carTrailRenderer.GetComponent<TrailRenderer>().material.color;
        alphaZero.a = 0;

        // The material alpha is set to 0 so the trail is hidden while it is being drawn;
        // setLastTrailVisibility shows it after it is dropped.
        carTrailRenderer.GetComponent<TrailRenderer>().material.SetColor("_Color", alphaZero);
    }

    public void DropCarTrailRenderer()
    {
        if (lastCarTrail != null)
        {
            // The previous dropped trail is destroyed first, so at most one dropped trail exists
            // at a time.
            Destroy(lastCarTrail);
            Debug.Log("Destroy last");
            lastCarTrail = null;
        }

        if (carTrailRenderer != null)
        {
            Debug.Log("Drop trail");
            // Moving the trail onto the terrain stops it from following the car, so it stays where
            // it was driven.
            carTrailRenderer.transform.parent = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().getActiveTrack().transform;
            carTrailRenderer.name += " Dropped";
            lastCarTrail = carTrailRenderer;
            carTrailRenderer = null;
        }
    }

    /// <summary>
    /// Has an effect only after a trail has been dropped; before that it does nothing and the flag
    /// is unchanged.
    /// </summary>
    public void setLastTrailVisibility(bool visible)
    {
        if (lastCarTrail != null)
        {
            Color trailColor = lastCarTrail.GetComponent<TrailRenderer>().material.color;

            if (visible)
            {
                trailColor.a = 1;
                lastCarTrailVisible = true;
            }
            else
            {
                trailColor.a = 0;
                lastCarTrailVisible = false;
            }

            lastCarTrail.GetComponent<TrailRenderer>().material.SetColor("_Color", trailColor);
        }
    }

    public void ResetRace()
    {
        // The trail is dropped before the timer is reset, so the lap in progress leaves its trail
        // behind.
        DropCarTrailRenderer();
        resetTimer();
    }

    public OnlineResultsConnection SendLastLapResult(string playerName)
    {
        // Sends only for tracks with an online id and returns the connection so the caller can
        // follow it; returns null otherwise.
        if (TrackInfoFunctions.ActiveTrack.TrackOnlineId >= 0)
        {
            OnlineResultsConnection conn = new OnlineResultsConnection();
            conn.SendResultCompleted += (sender, e) =>
            {
                if (e == null)
                {
                    throw new UnityException("No response from API");
                }

                var result = e as SendResultResponseArgs;

                // A status of 0 counts as success; any other value is only logged.
                if(result.Status == 0)
                {
                    Debug.Log("Send result ok");
                } else
                {
                    Debug.Log("Send result failed " + result.Status);
                }
            }; 

            conn.SendResult(this.LastLapTime, TrackInfoFunctions.ActiveTrack.TrackOnlineId, 
                GetComponent<CarSelector>().getActiveCarScript().CarInfo.IdToUse,
                playerName, GetTrackSectorResults());

            return conn;
        }   
     
        return null;
     }

    public List<SectorResult> GetTrackSectorResults()
    {
        List<SectorResult> sectorResults = new List<SectorResult>();

        // Returns an empty list when there is no LapInfoViewer, so nothing is saved or sent for
        // sectors.
        if (GetComponent<LapInfoViewer>() == null)
        {
            return sectorResults;
        }

        foreach (TrackSector sector in GetComponent<LapInfoViewer>().GetSectors())
        {
            // The car id comes from GameStateManager's selected car, not from the active car
            // script used for the lap result.
            sectorResults.Add(new SectorResult(TrackInfoFunctions.ActiveTrack.TrackId, sector.GetSectorTime(), 
                sector.Id, GameStateManager.Instance.SelectedCar.IdToUse));
        }

        return sectorResults;
    }

    void OnDrawGizmos()
    {
    }
}
