using UnityEngine;

/// <summary>
/// Describes one timed stretch of the track, bounded by two checkpoints or by the start/finish
/// line, and maps it onto the road mesh.
/// </summary>
public class TrackSector {

    /// <summary>
    /// Stays -1 until assigned; ShowSectorTime looks up stored results by this id.
    /// </summary>
    public int Id = -1;
    //Checkpoint that indices sector start, or null if StartIsTrackStartLine is true
    public GameObject SectorStartCheckpoint;
    //true if this sector starts at the track start line
    public bool StartIsTrackStartLine = false;
    //Checkpoint that indices sector end, ir null if EndIsTrackEndLine is true
    public GameObject SectorEndCheckpoint;
    public bool EndIsTrackEndLine = false;

    public GameObject TextBackground;

    private LineRenderer line1;
    [HideInInspector]
    public Color CurrentColor;

    private GameObject _roadMeshToUse;
    /// <summary>
    /// Resolved on every access, so the sector overlay road is used whenever LapInfoViewer has one,
    /// otherwise the track's road mesh.
    /// </summary>
    private GameObject roadMeshToUse {
        get {
            if (GameObject.Find("GeneralScriptsObject").GetComponent<LapInfoViewer>().SectorOverlayRoad != null) {
                _roadMeshToUse = GameObject.Find("GeneralScriptsObject").GetComponent<LapInfoViewer>().SectorOverlayRoad;
            } else {
                _roadMeshToUse = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().getRoadMesh();
            }
            return _roadMeshToUse;
        }
    }

    /// <summary>
    /// -1 means not yet computed; once found, both indices are cached and later calls reuse them.
    /// </summary>
    private int startVertexIndex = -1;
    private int endVertexIndex = -1;

    public void ShowSectorTime() {
        SectorResult r = TrackInfoFunctions.ActiveTrack.getSectorResult(Id, GameStateManager.Instance.SelectedCar.IdToUse);
        if (r != null) {
            r.LastLapTime = GetSectorTime();
            r.LastLapDistance = GetSectorDistance();
            SectorResult br = TrackInfoFunctions.ActiveTrack.TrackBestSectorResults.Find(obj => obj.SectorId == this.Id);
            if (br != null) {
                r.BestSectorTime = br.BestSectorTime;
            }
        } else {
            // No stored result exists for this sector and car, so an empty one is built just to
            // give ShowSectorInfo something to display.
            r = new SectorResult(TrackInfoFunctions.ActiveTrack.TrackId, -1, Id, GameStateManager.Instance.SelectedCar.IdToUse);
        }
        GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>().ShowSectorInfo(r);
    }

    //Returns the time of this sector in ms.
    public int GetSectorTime() {
            int startTime = 0;
            int endTime = 0;
            if (StartIsTrackStartLine) {
                startTime = 0;
            } else {
		// Requires SectorStartCheckpoint to carry a TrackCheckpoint; it is read only when
		// StartIsTrackStartLine is false.
		startTime = SectorStartCheckpoint.GetComponent<TrackCheckpoint>().CheckpointVisitTime;
            }
            if (EndIsTrackEndLine) {
                endTime = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().LastLapTime;
            } else {
                endTime = SectorEndCheckpoint.GetComponent<TrackCheckpoint>().CheckpointVisitTime;
            }
            return endTime - startTime;
    }

    /// <summary>
    /// Same shape as GetSectorTime, in distance units. A start at 0 and an end checkpoint at 850.5
    /// gives 850.5.
    /// </summary>
    public double GetSectorDistance() {
        double startDistance = 0;
        double endDistance = 0;
        if (StartIsTrackStartLine) {
            startDistance = 0;
        } else {
            startDistance = SectorStartCheckpoint.GetComponent<TrackCheckpoint>().DistanceDrivenAtCheckpoint;
        }
        if (EndIsTrackEndLine) {
            endDistance = GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCar().GetComponent<CarController>().LastLapDistanceDriven;
            Debug.Log("endCheckpointDistance " + endDistance);
        } else {
            endDistance = SectorEndCheckpoint.GetComponent<TrackCheckpoint>().DistanceDrivenAtCheckpoint;
        }
        return endDistance - startDistance;
    }

    public void HideSectorTime() {
        GameObject.Find("GeneralScriptsObject").GetComponent<UserInterface>().HideSectorInfo();
    }

    //Returns the indices of the vertex data, which is containted in the first two elements in the returned array [startIndex, endIndex].
    public int[] GetSectorStartAndEndVetrexIndices() {
        //The start indices
        if (startVertexIndex < 0) {
            // A sector starting at the start line runs from the very first vertex of the road mesh.
            startVertexIndex = StartIsTrackStartLine ? 0 : Utils.FindNearestVertexIndex(roadMeshToUse, SectorStartCheckpoint.transform.position);
            //The data saved to the line renderer, are the y-axis start index
            if (startVertexIndex % 2 != 0) {
                // Rounding an odd index up to the next even one aligns it to the start of a vertex
                // pair. For example, 37 becomes 38.
                startVertexIndex++;
            }
        }

        //The end indices.
        if (endVertexIndex < 0) {
            if (EndIsTrackEndLine) {
                Vector3[] vertices = roadMeshToUse.GetComponent<MeshFilter>().mesh.vertices;  //The road mesh
                // A sector ending at the finish line runs to the very last vertex of the road
                // mesh.
                endVertexIndex = vertices.Length - 1; //The last vertex index
            } else {
                endVertexIndex = Utils.FindNearestVertexIndex(roadMeshToUse, SectorEndCheckpoint.transform.position);
                // Rounding up can give vertices.Length when the nearest vertex is the last one and
                // its index is odd.
                if (endVertexIndex % 2 != 0) {
                    endVertexIndex++;
                }
            }
        }

        int[] indices = new int[2];
        indices[0] = startVertexIndex;
        indices[1] = endVertexIndex;

        return indices;
    }
}
