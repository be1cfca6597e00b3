using UnityEngine;

/// <summary>
/// A start and/or finish line trigger: the car driving into it starts or stops the lap timer.
/// </summary>
public class LapTimerTrigger : MonoBehaviour {

    public enum TriggerTypes {
        StartLine, FinishLine, Both
    }

    public TriggerTypes TriggerType = TriggerTypes.Both;

    void OnTriggerEnter(Collider other) {
        if (other.GetComponentInParent<CarController>() != null) {
            GameObject.Find("GeneralScriptsObject").GetComponent<TrackManager>().startStopTimer(TriggerType);
        }
    }
}
