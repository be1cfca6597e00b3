/*
 * Tracks whether a UI element is held down: a pointer down sets the public Pressed flag and a
 * pointer up clears it. Start and Update are empty, so the flag changes only in those two
 * handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [HideInInspector]
    public bool Pressed = false;

	void Start () {
	
	}
	
	void Update () {
	
	}



    #region IPointerDownHandler implementation

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) {
        Pressed = true;
    }

    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData) {
        Pressed = false;
    }

    #endregion

}
