// Stand-in for Unity's ScrollRect: stores the scroll position (0..1 on each axis; a list starts at its top, 1) and mirrors it on its vertical scrollbar; the wheel
// moves it a tenth a notch; no layout.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        private float horizontal;
        private float vertical = 1f;

        public RectTransform content { get; set; }

        public Scrollbar verticalScrollbar { get; set; }

        public float horizontalNormalizedPosition
        {
            get { return horizontal; }
            set { horizontal = Mathf.Clamp01(value); }
        }

        public float verticalNormalizedPosition
        {
            get { return vertical; }
            set
            {
                vertical = Mathf.Clamp01(value);
                if (verticalScrollbar != null)
                {
                    verticalScrollbar.value = vertical;
                }
            }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontal, vertical); }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }

        protected virtual void Start()
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
            verticalNormalizedPosition += eventData.scrollDelta.y * 0.1f;
        }
    }
}
