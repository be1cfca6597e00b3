/*
 * Shows the active car's speed each frame, as a rotated needle image and as a whole-number text.
 * Start stores the needle's starting z angle and gets the car script from CarSelector on
 * GeneralScriptsObject. Update passes the car speed times 3.6 to setSpeed. The needle turns from
 * the stored angle by up to degreesToMax degrees.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedMeter : MonoBehaviour {

    [SerializeField]
	private Image needle;
    [SerializeField]
    private Text digitalSpeedText;
    [SerializeField]
	private float degreesToMax;

	[HideInInspector]
	public float speed;


	private float needleZeroAngle;
	private float currentAngle;

	private CarController carScript;

	// Use this for initialization
	void Start () {

		needleZeroAngle = needle.transform.rotation.eulerAngles.z;
		carScript = GameObject.Find("GeneralScriptsObject").GetComponent<CarSelector>().getActiveCarScript();

	}
	
	// Update is called once per frame
	void Update () {
        
        setSpeed(carScript.getCarSpeed()* 3.6f);
	}

	public void setSpeed(float speed) {

		// The needle angle comes from the car script directly, not from the argument. Lerp clamps
		// its fraction to 0..1, so the angle equals the scaled speed up to degreesToMax: with a
		// maximum of 240, a value of 300 gives 240.
		rotateToPosition(Mathf.Lerp(0, degreesToMax, (carScript.getCarSpeed() * 3.6f) / degreesToMax));
		digitalSpeedText.text = Mathf.FloorToInt(speed).ToString();

	}

	private void rotateToPosition(float degs) {

		Vector3 newRot = needle.transform.localRotation.eulerAngles;
		// Subtracting from the zero angle turns the needle clockwise as speed rises; the other
		// axes come from the local rotation and are written back as world rotation.
		newRot.z = needleZeroAngle - degs;

		Quaternion quat = needle.transform.rotation;
		quat.eulerAngles = newRot;

		needle.transform.rotation = quat;

	}

}
