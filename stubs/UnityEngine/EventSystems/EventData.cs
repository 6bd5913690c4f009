// Stand-in for UnityEngine.EventSystems' event data: BaseEventData, PointerEventData, RaycastResult (plain fields a host or test sets).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem) => this.eventSystem = eventSystem;

        public BaseInputModule currentInputModule => eventSystem != null ? eventSystem.currentInputModule : null;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public Vector2 scrollDelta;
        public Camera pressEventCamera;
        public GameObject pointerDrag;
        public RaycastResult pointerCurrentRaycast;
    }

    /// <summary>
    /// Holds only gameObject; Unity's RaycastResult also carries distance, module, screen position
    /// and more.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
