// Stand-in for the Unity engine: the event system types. No input module runs here; the host fills the event data and calls the handlers.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class EventSystem : Behaviour
    {
        // Stand-in only: what IsPointerOverGameObject answers (the host sets it).
        public static bool PointerOverGameObject { get; set; }

        // The first live, active and enabled event system, else null.
        public static EventSystem current => EngineLoop.LiveObjects<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled);

        public GameObject currentSelectedGameObject { get; private set; }

        public bool sendNavigationEvents { get; set; } = true;

        public int pixelDragThreshold { get; set; } = 10;

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        public bool IsPointerOverGameObject() => PointerOverGameObject;

        public bool IsPointerOverGameObject(int pointerId) => PointerOverGameObject;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        // Stand-in only: the event system the data was made for (may be null).
        public EventSystem eventSystem { get; }

        public bool used { get; private set; }

        public GameObject selectedObject { get => eventSystem != null ? eventSystem.currentSelectedGameObject : null; set => eventSystem?.SetSelectedGameObject(value); }

        public void Use() => used = true;

        public void Reset() => used = false;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; } = -1;

        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }

        public Vector2 delta { get; set; }

        public Vector2 scrollDelta { get; set; }

        public InputButton button { get; set; } = InputButton.Left;

        public int clickCount { get; set; }

        public float clickTime { get; set; }

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }

        public GameObject pointerDrag { get; set; }

        public RaycastResult pointerPressRaycast { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }

        public bool dragging { get; set; }

        public bool eligibleForClick { get; set; }

        public bool useDragThreshold { get; set; } = true;

        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public Vector3 worldPosition;

        public Vector3 worldNormal;

        public Vector2 screenPosition;

        public float distance;

        public bool isValid => gameObject != null;
    }
}
