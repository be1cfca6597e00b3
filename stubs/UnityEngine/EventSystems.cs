// Stand-in for part of the Unity engine: the event system types the UI code names (UnityEngine.EventSystems).
namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour { }
    public partial class EventSystem : UIBehaviour { }

    public partial class BaseEventData
    {
        /// <summary>
        /// Unity's BaseEventData keeps this event system; the stub discards it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public int pointerId;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}
