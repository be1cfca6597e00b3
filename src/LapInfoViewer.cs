using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Track view lap info: the track's sectors (start line, checkpoints in road order, finish line),
/// their colours on the road, checkpoint and total times as scene texts, and sector info on a tap.
/// </summary>
public class LapInfoViewer : MonoBehaviour
{
    //Optional copy of the road mesh the sectors are coloured on; the road mesh is used without it
    public GameObject SectorOverlayRoad;
    //Ground distance from a road vertex within which a tap hits the road
    public float TapRoadDistance = 10f;

    [HideInInspector] public bool SectorsVisible;
    [HideInInspector] public bool CheckpointTimesVisible;

    private TrackManager trackManager;
    private List<TrackSector> sectors;
    private TrackSector shownSector;
    private GameObject checkpointTimes;
    private GameObject totalTime;
    private Vector3 tapStart;

    void Awake()
    {
        trackManager = GetComponent<TrackManager>();
    }

    GameObject roadMesh
    {
        get { return SectorOverlayRoad != null ? SectorOverlayRoad : trackManager.getRoadMesh(); }
    }

    public List<TrackSector> GetSectors()
    {
        if (sectors == null)
        {
            List<GameObject> points = trackManager.getCheckpoints().Select(c => c.gameObject)
                .OrderBy(c => Utils.FindNearestVertexIndex(roadMesh, c.transform.position)).ToList();
            points.Insert(0, trackManager.GetTrackTriggerLine(LapTimerTrigger.TriggerTypes.StartLine));
            points.Add(trackManager.GetTrackTriggerLine(LapTimerTrigger.TriggerTypes.FinishLine));

            sectors = new List<TrackSector>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                sectors.Add(new TrackSector { Id = i, SectorStartCheckpoint = points[i], StartIsTrackStartLine = i == 0,
                    SectorEndCheckpoint = points[i + 1], EndIsTrackEndLine = i == points.Count - 2 });
            }
        }
        return sectors;
    }

    //Green where the last lap matched the car's best sector time, red where it was slower
    public void ColorTrackSectors()
    {
        int carId = GameStateManager.Instance.SelectedCar.IdToUse;
        Color[] colors = new Color[roadMesh.GetComponent<MeshFilter>().mesh.vertices.Length];
        foreach (TrackSector sector in GetSectors())
        {
            SectorResult best = TrackInfoFunctions.ActiveTrack.getSectorResult(sector.Id, carId);
            sector.CurrentColor = best != null && sector.GetSectorTime() > best.SectorTime ? Color.red : Color.green;
            int[] range = sector.GetSectorStartAndEndVetrexIndices();
            for (int i = range[0]; i <= range[1] && i < colors.Length; i++)
                colors[i] = sector.CurrentColor;
        }
        roadMesh.GetComponent<MeshFilter>().mesh.colors = colors;
        SectorsVisible = true;
    }

    public void UncolorTrackSectors()
    {
        roadMesh.GetComponent<MeshFilter>().mesh.colors = new Color[roadMesh.GetComponent<MeshFilter>().mesh.vertices.Length];
        SectorsVisible = false;
    }

    public void drawCheckpointTimes()
    {
        destroyCheckpointTimes();
        checkpointTimes = new GameObject("CheckpointTimes");
        foreach (TrackCheckpoint checkpoint in trackManager.getCheckpoints().Where(c => c.CheckpointVisitTime >= 0))
        {
            Utils.CreateTextMeshAtPosition(checkpointTimes, Utils.getFormattedTimeFromMs(checkpoint.CheckpointVisitTime),
                checkpoint.transform.position + Vector3.up * 2f, Color.white, 40);
        }
        CheckpointTimesVisible = true;
    }

    public void destroyCheckpointTimes()
    {
        if (checkpointTimes != null)
            Destroy(checkpointTimes);
        CheckpointTimesVisible = false;
    }

    public void drawTotalTime()
    {
        destroyTotalTime();
        totalTime = new GameObject("TotalTime");
        Utils.CreateTextMeshAtPosition(totalTime, Utils.getFormattedTimeFromMs(trackManager.LastLapTime),
            trackManager.GetTrackTriggerLine(LapTimerTrigger.TriggerTypes.FinishLine).transform.position + Vector3.up * 2f, Color.yellow, 50);
    }

    public void destroyTotalTime()
    {
        if (totalTime != null)
            Destroy(totalTime);
    }

    public void destroySectorTimes()
    {
        if (shownSector != null)
        {
            shownSector.HideSectorTime();
            shownSector = null;
        }
    }

    // A tap (press and release without dragging the view) in track view picks the sector under it
    void Update()
    {
        if (!trackManager.CamManager.trackCamera.enabled)
            return;
        if (Input.GetMouseButtonDown(0))
            tapStart = Input.mousePosition;
        if (Input.GetMouseButtonUp(0) && !GetComponent<UserInterface>().touchingUIControl() && Vector3.Distance(Input.mousePosition, tapStart) < Utils.TapMoveThreshold)
            tapOnTrack(Input.mousePosition);
    }

    void tapOnTrack(Vector3 screenPoint)
    {
        // The tapped point on the ground seen by the top-down camera, and the road vertex nearest to it
        Camera cam = trackManager.CamManager.trackCamera;
        screenPoint.z = cam.transform.position.y - roadMesh.transform.position.y;
        Vector3 tapped = roadMesh.transform.InverseTransformPoint(cam.ScreenToWorldPoint(screenPoint));
        int nearest = Utils.FindNearestVertexIndex(roadMesh, tapped);
        if (Vector3.Distance(Utils.GetVertexPositionByIndex(roadMesh, nearest), tapped) >= TapRoadDistance)
            nearest = -1;

        TrackSector sector = GetSectors().Find(s => s.GetSectorStartAndEndVetrexIndices()[0] <= nearest && nearest <= s.GetSectorStartAndEndVetrexIndices()[1]);
        destroySectorTimes();
        if (sector != null)
        {
            sector.ShowSectorTime();
            shownSector = sector;
        }
    }
}
