using UnityEngine;

/// <summary>
/// Base of the on-screen controls: each sets its input values (-1..1) for the car to read.
/// </summary>
public class InputScript : MonoBehaviour {
    public float InputValueX;
    public float InputValueY;
}
