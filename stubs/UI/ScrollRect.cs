// Stand-in for Unity's UnityEngine.UI.ScrollRect (headless; see README).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Scrolls content inside a viewport (itself when none). A normalized position is where the content's
    /// hidden part stands, 0 at its start (bottom, left) to 1 at its end; setting one moves the content
    /// and raises onValueChanged. There is no dragging and no elastic pull here.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;

        public UnityEvent<Vector2> onValueChanged { get; } = new UnityEvent<Vector2>();

        RectTransform viewRect => viewport ? viewport : (RectTransform)transform;

        /// <summary>
        /// The content's rect in the view's space, and the view's rect.
        /// </summary>
        void GetBounds(out Rect view, out Rect contentBounds)
        {
            view = viewRect.rect;
            var m = viewRect.worldToLocalMatrix * content.localToWorldMatrix;
            var r = content.rect;
            Vector2 a = m.MultiplyPoint3x4(r.min), b = m.MultiplyPoint3x4(r.max);
            contentBounds = Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }

        static float At(Vector2 v, int axis) => axis == 0 ? v.x : v.y;

        float GetNormalizedPosition(int axis)
        {
            GetBounds(out var view, out var bounds);
            float hidden = At(bounds.size, axis) - At(view.size, axis);
            if (hidden <= 0.001f)
            {
                return At(view.min, axis) > At(bounds.min, axis) + 0.001f ? 1f : 0f;
            }
            return (At(view.min, axis) - At(bounds.min, axis)) / hidden;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            GetBounds(out var view, out var bounds);
            float hidden = At(bounds.size, axis) - At(view.size, axis);
            float delta = At(view.min, axis) - value * hidden - At(bounds.min, axis);
            if (Mathf.Abs(delta) > 0.01f)
            {
                content.anchoredPosition += axis == 0 ? new Vector2(delta, 0f) : new Vector2(0f, delta);
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        public Vector2 normalizedPosition => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
    }
}
