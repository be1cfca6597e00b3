/*
 * Turns a UI Slider into a spring-back axis. While the thumb stays within 0.12 of where the touch
 * began, the published value eases toward the slider and snaps to zero when it is within 0.07 of
 * zero. After a larger move, the raw slider value passes straight through until release, which
 * puts the slider back to zero. InputValueY always mirrors InputValueX.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AdvancedSlider : InputScript, IPointerDownHandler, IPointerUpHandler {
    Slider slider;
    bool rawValue = false;
    float touchStartValue = 0;
    float filteredSpeed = 10;
    float filteringThreshold = 0.12f;

    void Start() {
        slider = GetComponent<Slider>();
    }

    void Update() {
        // switch sensitivity if thumb moved
        if (!rawValue) {
            if (slider.value >= (touchStartValue + filteringThreshold) || slider.value <= (touchStartValue - filteringThreshold)) {
                rawValue = true;
            }
        }

        if (!rawValue) {
            // The lerp factor is deltaTime times 10, so at 60 fps about a sixth of the remaining
            // gap closes each frame.
            InputValueX = Mathf.Lerp(InputValueX, slider.value, Time.deltaTime * filteredSpeed);

            if (InputValueX < 0.07f && InputValueX > -0.07f) {
                InputValueX = 0f;
            }
        } else {
            InputValueX = slider.value;
        }

        InputValueY = InputValueX;   
    }

    #region IPointerDownHandler implementation

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) {
        if (!rawValue && touchStartValue == 0) {
            touchStartValue = slider.value;
        }
    }

    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData) {
        slider.value = 0;
        touchStartValue = 0;
        rawValue = false;
    }

    #endregion
}
