/*
 * Keeps a UI element placed over a 3D object by converting the object's world position into canvas
 * coordinates on every LateUpdate. The point followed is the target position plus targetOffset.
 * When useBounds is set and renderers were found, it is instead the centre of the combined bounds
 * of the target's renderers. Offset and OverlapOffset are then added in canvas units, and the
 * result can be clamped inside the canvas with padding. The element either moves straight there or
 * eases towards it, and its camera, canvas rect, rect transform and renderer cache are found
 * lazily on the first update.
 */
using UnityEngine;

using Pelsara.Galaga.Extensions;

namespace Pelsara.Galaga.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class UIFollow3DObject : MonoBehaviour
    {
        #region Members
        [Header("Target to Follow")]
        [SerializeField] Transform target;
        /// <summary>
        /// World space offset added to the target position; SetTarget replaces it and ClearTarget
        /// sets it to zero.
        /// </summary>
        Vector3 targetOffset = Vector3.zero;

        [Header("Used to make the space conversion")]
        [SerializeField, Space(10)] Camera targetCamera;
        [SerializeField] RectTransform canvasRect;

        [SerializeField, Space(10), Header("Configurations"), Tooltip("Shold be keep in canvas")]
        bool keepInCanvas = false;

        [Tooltip("Offset of the target")]
        [SerializeField] Vector2 offset;
        /// <summary>
        /// Second canvas space offset, added after offset; it is set only from outside through
        /// OverlapOffset.
        /// </summary>
        Vector2 overlapOffset;

        [Tooltip("Margin from screen borders if keepInCanvas=true")]
        [SerializeField] Vector4 padding = new Vector4(10, 10, 10, 10);

        [SerializeField, Tooltip("Shold smooth the animation to the target")]
        bool smooth = true;
        [SerializeField] float smoothAmmount = 4;

        [SerializeField] bool useBounds = false;

        RectTransform rectTransform;
        Renderer[] cachedRenderers;
        #endregion

        public Vector2 Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        public Vector2 OverlapOffset
        {
            get
            {
                return overlapOffset;
            }
            set
            {
                overlapOffset = value;
            }
        }

        void LateUpdate()
        {
            // LateUpdate runs after targets have moved in Update, so the element does not lag by a
            // frame. With no target, the element keeps its last position.
            if (target == null)
                return;

            UpdatePosition(smooth);
        }

        public void SetTarget(Transform newTarget)
        {
            SetTarget(newTarget, Vector3.zero);
        }

        public void SetTarget(Transform newTarget, Vector3 targetOffset)
        {
            target = newTarget;
            this.targetOffset = targetOffset;
            // Renderers are cached at once, so a new target is followed by its own bounds; the
            // target must not be null when useBounds is set.
            CacheRenderers();
        }

        void CacheRenderers()
        {
            // Without useBounds the cache stays null, so UpdatePosition calls this every frame and
            // it returns at once.
            if (!useBounds)
                return;

            var renderers = new System.Collections.Generic.List<Renderer>();
            Renderer targetRenderer = target.GetComponent<Renderer>();

            if (targetRenderer != null)
                renderers.Add(targetRenderer);

            renderers.AddRange(target.GetComponentsInChildren<Renderer>());
            cachedRenderers = renderers.ToArray();
        }

        Vector3 CalculateCenterOfBounds()
        {
            // Starting from the first renderer's bounds keeps the world origin out of the result,
            // which an empty Bounds would add. Callers check HaveRenderers first, because index 0
            // is read here.
            Bounds cachedBounds = cachedRenderers[0].bounds;
            for (int i = 0; i < cachedRenderers.Length; i++)
            {
                Renderer renderer = cachedRenderers[i];
                cachedBounds.Encapsulate(renderer.bounds);
            }
            return cachedBounds.center;
        }
        bool HaveRenderers()
        {
            if (cachedRenderers == null || cachedRenderers.Length == 0)
                return false;

            return true;
        }

        public void ClearTarget()
        {
            target = null;
            targetOffset = Vector3.zero;
        }


        Vector2 AdjustBounds(Vector2 finalPosition)
        {
            // These are the edges of this element, taking its anchoredPosition as its centre.
            var left = finalPosition.x - rectTransform.sizeDelta.x * 0.5f;
            var right = finalPosition.x + rectTransform.sizeDelta.x * 0.5f;
            var top = finalPosition.y + rectTransform.sizeDelta.y * 0.5f;
            var bottom = finalPosition.y - rectTransform.sizeDelta.y * 0.5f;

            // The allowed range is measured from the canvas centre: with a canvas 1080 wide and
            // padding 10, x runs from -530 to 530.
            var minHorizontal = -(canvasRect.sizeDelta.x / 2f - padding.x);
            var maxHorizontal = (canvasRect.sizeDelta.x / 2f - padding.z);

            var maxVertical = (canvasRect.sizeDelta.y / 2f - padding.y);
            var minVertical = -(canvasRect.sizeDelta.y / 2f - padding.w);

            var x = finalPosition.x;
            var y = finalPosition.y;

            // Example: an element 200 wide at x -500 has a left edge at -600, below -530, so x
            // becomes -530 + 100 = -430. The right check runs after the left one, so an element
            // wider than the allowed span ends up aligned to the right limit; the same holds for
            // bottom over top.
            if (left < minHorizontal)
            {
                x = minHorizontal + rectTransform.sizeDelta.x * 0.5f;
            }

            if (right > maxHorizontal)
            {
                x = maxHorizontal - rectTransform.sizeDelta.x * 0.5f;
            }

            if (top > maxVertical)
            {
                y = maxVertical - rectTransform.sizeDelta.y * 0.5f;
            }

            if (bottom < minVertical)
            {
                y = minVertical + rectTransform.sizeDelta.y * 0.5f;
            }

            return new Vector2(x, y);
        }

        public void UpdatePosition(bool smoothTransition)
        {
            // Missing references fall back to the main camera, the parent canvas and this object's
            // RectTransform.
            if (targetCamera == null)
                targetCamera = Camera.main;

            if (canvasRect == null)
                canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();

            if (rectTransform == null)
                rectTransform = GetComponent<RectTransform>();

            if (cachedRenderers == null)
                CacheRenderers();

            var cachedPosition = target.position + targetOffset;

            // The bounds centre replaces the target position entirely, so targetOffset does not
            // apply in this mode.
            if (useBounds && HaveRenderers())
                cachedPosition = CalculateCenterOfBounds();

            // The offsets are added after the conversion, so they are in canvas units, not world
            // units.
            Vector2 finalPosition = canvasRect.ConvertToUIPosition(targetCamera, cachedPosition);
            finalPosition += offset;
            finalPosition += overlapOffset;

            /* Check if we should limit the UI to the screen bounds */
            if (keepInCanvas)
            {
                finalPosition = AdjustBounds(finalPosition);
            }

            if (smoothTransition)
            {
                // Each frame the element moves a fraction deltaTime * smoothAmmount of the
                // remaining distance: at 60 frames per second and a value of 4, that is about 6.7
                // percent. Lerp clamps the fraction at 1.
                rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, finalPosition, Time.deltaTime * smoothAmmount);
            }
            else
            {
                rectTransform.anchoredPosition = finalPosition;
            }
        }

    }

}
