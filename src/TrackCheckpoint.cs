using UnityEngine;

/// <summary>
/// A checkpoint trigger (tagged "Checkpoint"). The car's first pass during a lap marks it visited
/// and keeps the lap time (ms) and the lap distance driven at that moment. TrackManager clears
/// these when a lap starts.
/// </summary>
public class TrackCheckpoint : MonoBehaviour {
    public bool Visited;
    public int CheckpointVisitTime = -1;
    public double DistanceDrivenAtCheckpoint;

    void OnTriggerEnter(Collider other) {
        CarController car = other.GetComponentInParent<CarController>();
        TrackManager trackManager = GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>();

        if (car != null && trackManager.LapStarted && !Visited) {
            Visited = true;
            CheckpointVisitTime = trackManager.CurrentLapElapsedTime;
            DistanceDrivenAtCheckpoint = car.LastLapDistanceDriven;
        }
    }
}
