/*
 * Looks up the EventSystem on this GameObject at Start and stores it.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class UISelectionClear : MonoBehaviour
{
	private EventSystem eventSystem;
	
	private void Start()
	{
		eventSystem = GetComponent<EventSystem>();
	}
	
	private void Update()
	{
		
	}
}
