/*
 * Adds no behaviour: its Start, Update and OnDrawGizmos bodies are all empty.
 */
using UnityEngine;

public class EditorPointMarker : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

    void OnDrawGizmos () {
    }
}
