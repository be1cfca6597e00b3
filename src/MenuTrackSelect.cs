/*
 * Builds the track selection screen: Start creates one item from the prefab for each entry in
 * TrackInfoFunctions.AllTracks, places it under the item panel and wires the back button, while
 * the frame loops handle escape and arrow scrolling. FixedUpdate shows each arrow only while the
 * horizontal ScrollRect can still move that way. While an arrow's InputButton is held, it nudges
 * the position toward that end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuTrackSelect : MonoBehaviour {

    [SerializeField] GameObject trackItemPrefab;
    [SerializeField] Transform itemPanel;
    [SerializeField] Button backButton;
    [SerializeField] Image LeftArrow, RightArrow;

    private void Start()
    {
        // The back button and the escape key both load the car select scene.
        backButton.onClick.AddListener(() => { Application.LoadLevel(GameStateManager.CAR_SELECT_MENU); });

        foreach (TrackInfo trackinfo in TrackInfoFunctions.AllTracks) {
            GameObject item = (GameObject)Instantiate(trackItemPrefab);
            MenuTrackItem trackItem = item.GetComponent<MenuTrackItem>();
            trackItem.SetInfo(trackinfo);
            item.transform.SetParent(itemPanel, false);
        }
    }

    // Key presses are read once per frame; a fixed step can miss a frame or see it twice.
    private void Update()
    {
        if (Input.GetKeyDown("escape")) {
            Application.LoadLevel(GameStateManager.CAR_SELECT_MENU);
        }
    }

    private void FixedUpdate()
    { 
        // The ScrollRect is looked up on the item panel's parent at every step, so the panel must
        // sit directly under the object that holds it.
        ScrollRect contentPanel = itemPanel.parent.GetComponent<ScrollRect>();
        if (contentPanel.horizontalNormalizedPosition > 0) {
            LeftArrow.gameObject.SetActive(true);
        } else {
            LeftArrow.gameObject.SetActive(false);
        }
        if (contentPanel.horizontalNormalizedPosition < 1) {
            RightArrow.gameObject.SetActive(true);
        } else {
            RightArrow.gameObject.SetActive(false);
        }

        // The step size shrinks as the track count grows: with 5 tracks it is 1 / 5 / 10 = 0.02 of
        // the full width per fixed step.
        float scrollPositionChange = 1f / itemPanel.childCount / 10f;

        if (RightArrow.gameObject.activeSelf && RightArrow.GetComponent<InputButton>().Pressed) {
            if (contentPanel.horizontalNormalizedPosition < 1) {
                contentPanel.horizontalNormalizedPosition += scrollPositionChange;
            } else {
                contentPanel.horizontalNormalizedPosition = 1;
            }
        }

        if (LeftArrow.gameObject.activeSelf && LeftArrow.GetComponent<InputButton>().Pressed) {
            if (contentPanel.horizontalNormalizedPosition > 0) {
                contentPanel.horizontalNormalizedPosition -= scrollPositionChange;
            } else {
                contentPanel.horizontalNormalizedPosition = 0;
            }
        }
    }
}
