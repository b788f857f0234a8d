// Stand-in for the Unity engine: ScrollRect. A drag moves the content by the pointer's delta along the allowed axes; positions are kept as values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private bool draggingContent;

        public RectTransform content { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled)
            {
                draggingContent = true;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // Unlike Unity, which maps the pointer into local space and keeps the content within
            // bounds, the raw screen delta is added here without limit.
            if (!draggingContent || eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || content == null)
            {
                return;
            }
            Vector2 delta = eventData.delta;
            content.anchoredPosition += new Vector2(horizontal ? delta.x : 0f, vertical ? delta.y : 0f);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                draggingContent = false;
            }
        }
    }
}
