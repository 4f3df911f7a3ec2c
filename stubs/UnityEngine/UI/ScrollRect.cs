// Stand-in for Unity's UnityEngine.UI.ScrollRect: the content's place inside the viewport as a normalized position,
// and velocity with inertia moving the content each LateUpdate (unscaled time), elastic or clamped at the edges.
// It takes no drag input (there is no UI raycasting here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;

        /// <summary>
        /// Nothing in this stub resets the velocity, so it survives when the component is disabled.
        /// Unity's ScrollRect zeroes its velocity in OnDisable, so there a re-enabled scroll view
        /// starts at rest.
        /// </summary>
        private Vector2 m_Velocity;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // Content and view bounds in the view's local space; the content is at least as large as the view.
        private void GetBounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 contentMin, out Vector2 contentMax)
        {
            var view = ViewRect;
            Rect viewRect = view != null ? view.rect : new Rect(0, 0, 0, 0);
            viewMin = new Vector2(viewRect.xMin, viewRect.yMin);
            viewMax = new Vector2(viewRect.xMax, viewRect.yMax);
            contentMin = contentMax = Vector2.zero;
            if (m_Content == null || view == null) return;

            Rect r = m_Content.rect;
            Vector3 a = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMin, r.yMin, 0f)));
            Vector3 b = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMax, r.yMax, 0f)));
            contentMin = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            contentMax = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));

            // Pad a content smaller than the view around its pivot, as Unity does.
            Vector2 pivot = m_Content.pivot;
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = (viewMax[axis] - viewMin[axis]) - (contentMax[axis] - contentMin[axis]);
                if (excess > 0f)
                {
                    contentMin[axis] -= excess * pivot[axis];
                    contentMax[axis] += excess * (1f - pivot[axis]);
                }
            }
        }

        private float GetNormalized(int axis)
        {
            GetBounds(out var viewMin, out var viewMax, out var contentMin, out var contentMax);
            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            if (hidden < 0.001f) return viewMin[axis] > contentMin[axis] + 0.0001f ? 1f : 0f;
            return (viewMin[axis] - contentMin[axis]) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            GetBounds(out var viewMin, out var viewMax, out var contentMin, out var contentMax);
            float hidden = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
            float wantedMin = viewMin[axis] - value * hidden;
            Vector3 local = m_Content.localPosition;
            float moved = local[axis] + wantedMin - contentMin[axis];
            if (Mathf.Abs(local[axis] - moved) > 0.01f)
            {
                local[axis] = moved;
                m_Content.localPosition = local;
                m_Velocity[axis] = 0f;
            }
        }

        /// <summary>0 is the left, 1 the right.</summary>
        public float horizontalNormalizedPosition
        {
            get => GetNormalized(0);
            set => SetNormalized(value, 0);
        }

        /// <summary>0 is the bottom, 1 the top.</summary>
        public float verticalNormalizedPosition
        {
            get => GetNormalized(1);
            set => SetNormalized(value, 1);
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
            }
        }

        public void StopMovement() { m_Velocity = Vector2.zero; }

        // How far the content, moved by delta, must shift back to stay inside the view on each enabled axis.
        private Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            GetBounds(out var viewMin, out var viewMax, out var contentMin, out var contentMax);
            if (m_Horizontal)
            {
                float min = contentMin.x + delta.x, max = contentMax.x + delta.x;
                if (min > viewMin.x) offset.x = viewMin.x - min;
                else if (max < viewMax.x) offset.x = viewMax.x - max;
            }
            if (m_Vertical)
            {
                float min = contentMin.y + delta.y, max = contentMax.y + delta.y;
                if (max < viewMax.y) offset.y = viewMax.y - max;
                else if (min > viewMin.y) offset.y = viewMin.y - min;
            }
            return offset;
        }

        private void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (dt <= 0f) return;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (offset == Vector2.zero && m_Velocity == Vector2.zero) return;

            Vector2 start = m_Content.anchoredPosition;
            Vector2 position = start;
            for (int axis = 0; axis < 2; axis++)
            {
                if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                {
                    float speed = m_Velocity[axis];
                    position[axis] = Mathf.SmoothDamp(start[axis], start[axis] + offset[axis], ref speed, m_Elasticity, Mathf.Infinity, dt);
                    if (Mathf.Abs(speed) < 1f) speed = 0f;
                    m_Velocity[axis] = speed;
                }
                else if (m_Inertia)
                {
                    m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                    if (Mathf.Abs(m_Velocity[axis]) < 1f) m_Velocity[axis] = 0f;
                    position[axis] += m_Velocity[axis] * dt;
                }
                else
                {
                    m_Velocity[axis] = 0f;
                }
            }

            if (m_MovementType == MovementType.Clamped)
            {
                position += CalculateOffset(position - start);
            }

            if (!m_Horizontal) position.x = start.x;
            if (!m_Vertical) position.y = start.y;
            // This stub only changes anchoredPosition. After a move in LateUpdate, Unity's
            // ScrollRect also updates its scrollbars and invokes onValueChanged with the new
            // normalizedPosition; this stub has neither scrollbars nor that event.
            if (position != start) m_Content.anchoredPosition = position;
        }
    }
}
