// Stand-in for the asset library's on-screen Joystick script. The game reads only `position`,
// the stick's offset from centre (-1..1 per axis), which whoever drives the stick sets.
using UnityEngine;

public class Joystick : MonoBehaviour {
    public Vector2 position;
}
