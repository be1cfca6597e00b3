// Stand-in for part of the Unity engine: the uGUI components (UnityEngine.UI) and RectTransform/Canvas.
// Nothing is laid out or drawn; setting a control's value raises its value-changed event as Unity does.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public partial class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public partial class CanvasScaler : UIBehaviour { }

    public partial class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public partial class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public partial class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Unlike Unity, no CanvasGroup above the control can block interaction; only its own flag
        /// and active state count.
        /// </summary>
        internal bool Usable { get { return interactable && isActiveAndEnabled; } }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        public partial class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A click on the button: runs onClick when the button is active and interactable.</summary>
        public void OnPointerClick(PointerEventData eventData) { if (Usable) onClick.Invoke(); }
    }

    public partial class Toggle : Selectable, IPointerClickHandler
    {
        public partial class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool isOnValue;
        public bool isOn
        {
            get { return isOnValue; }
            set { if (value == isOnValue) return; isOnValue = value; onValueChanged.Invoke(value); }
        }
        public void OnPointerClick(PointerEventData eventData) { if (Usable) isOn = !isOn; }
    }

    public partial class Slider : Selectable
    {
        public partial class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        private float valueField;
        public float value
        {
            get { return valueField; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == valueField) return;
                valueField = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public partial class InputField : Selectable
    {
        public partial class SubmitEvent : UnityEvent<string> { }
        public partial class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChange = new OnChangeEvent();
        private string textValue = "";
        public string text
        {
            get { return textValue; }
            set { string v = value ?? ""; if (v == textValue) return; textValue = v; onValueChange.Invoke(v); }
        }
    }

    public partial class ScrollRect : UIBehaviour
    {
        public partial class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content;
        /// <summary>
        /// A stored value starting at the top-left, unlike Unity, which derives the position from
        /// the content's bounds; content is never moved here.
        /// </summary>
        private Vector2 normalizedPosition = new Vector2(0f, 1f);
        public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { SetPosition(new Vector2(value, normalizedPosition.y)); } }
        public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { SetPosition(new Vector2(normalizedPosition.x, value)); } }
        private void SetPosition(Vector2 p)
        {
            p = new Vector2(Mathf.Clamp01(p.x), Mathf.Clamp01(p.y));
            if (p == normalizedPosition) return;
            normalizedPosition = p;
            onValueChanged.Invoke(p);
        }
    }
}
