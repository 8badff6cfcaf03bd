// Stand-in for Unity's UnityEngine.EventSystems event data and handler interfaces (headless; see README).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>
    /// Data of an event sent by the event system.
    /// </summary>
    public class BaseEventData
    {
    }

    /// <summary>
    /// A touch: where it is and what it pressed.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public GameObject pointerPress { get; set; }
    }

    /// <summary>
    /// One hit of a raycast; index 0 of a list is the top.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth;
        public int sortingOrder;
    }
}
