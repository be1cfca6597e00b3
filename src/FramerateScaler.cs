using UnityEngine;

public class FramerateScaler : MonoBehaviour {
	
    float belowThresholdTime;
    float thresholdTime = 3f;
    int targetFps = 43;

	// Use this for initialization
	void Start () {
	
	}
	 
	// Update is called once per frame
	void Update () {
        // Slow time accumulates and is never reset. Once it passes 3 s in total, the power level
        // becomes 1.
        if (1f / Time.smoothDeltaTime < targetFps) {
            belowThresholdTime += Time.deltaTime;
        }
        if (belowThresholdTime > thresholdTime) {
            GameStateManager.Instance.DevicePowerLevel = 1;
        }
	}
}
