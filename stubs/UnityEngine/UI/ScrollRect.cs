// Stand-in for UnityEngine.UI.ScrollRect: the wheel moves the content within the view's bounds and fires onValueChanged (no inertia, no drawing).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private ScrollRectEvent changed = new ScrollRectEvent();

        public RectTransform content { get; set; }

        public ScrollRectEvent onValueChanged
        {
            get => changed ??= new ScrollRectEvent();
            set => changed = value;
        }

        /// <summary>
        /// Moves the content by the wheel delta (up shows what lies above), keeping it within the
        /// part that does not fit this rect (content pivot top-left); fires onValueChanged with the
        /// normalized position (x 0 = left, y 1 = top) when the content moved.
        /// </summary>
        public virtual void OnScroll(PointerEventData data)
        {
            var view = transform as RectTransform;
            if (content == null || view == null || data == null) return;
            float hiddenX = Math.Max(0f, content.rect.width - view.rect.width);
            float hiddenY = Math.Max(0f, content.rect.height - view.rect.height);
            Vector2 old = content.anchoredPosition;
            var moved = new Vector2(Math.Clamp(old.x + data.scrollDelta.x, -hiddenX, 0f),
                                    Math.Clamp(old.y - data.scrollDelta.y, 0f, hiddenY));
            if (moved.x == old.x && moved.y == old.y) return;
            content.anchoredPosition = moved;
            onValueChanged.Invoke(new Vector2(hiddenX > 0 ? -moved.x / hiddenX : 0f,
                                              hiddenY > 0 ? 1f - moved.y / hiddenY : 0f));
        }
    }
}
