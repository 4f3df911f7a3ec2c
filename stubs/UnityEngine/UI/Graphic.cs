// Stand-in for Unity's UnityEngine.UI.Graphic: colour, raycast target and CrossFadeAlpha, which really fades the
// CanvasRenderer's alpha over the following frames (advanced in StandIn.Engine.PostUpdate). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var renderer = GetComponent<CanvasRenderer>();
                return renderer ? renderer : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        /// <summary>
        /// Fades the CanvasRenderer's alpha to <paramref name="alpha"/> over <paramref name="duration"/> seconds
        /// (scaled time unless <paramref name="ignoreTimeScale"/>). A new fade replaces the running one; an inactive
        /// object or a zero duration takes the alpha at once; deactivating the object stops the fade where it is.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFade.Start(this, alpha, duration, ignoreTimeScale);
        }

        public virtual void SetNativeSize() { }

        /// <summary>Running CrossFadeAlpha fades, stepped once per frame.</summary>
        internal static class CrossFade
        {
            private sealed class Fade
            {
                public Graphic graphic;
                public float from, to, duration, elapsed;
                public bool unscaled;
            }

            private static readonly List<Fade> fades = new List<Fade>();

            internal static void Start(Graphic graphic, float alpha, float duration, bool ignoreTimeScale)
            {
                fades.RemoveAll(f => ReferenceEquals(f.graphic, graphic));
                var renderer = graphic.canvasRenderer;
                float current = renderer.GetAlpha();
                if (current == alpha) return;
                if (duration <= 0f || !graphic.gameObject.activeInHierarchy)
                {
                    renderer.SetAlpha(alpha);
                    return;
                }
                fades.Add(new Fade { graphic = graphic, from = current, to = alpha, duration = duration, unscaled = ignoreTimeScale });
            }

            internal static void Step()
            {
                if (fades.Count == 0) return;
                foreach (var fade in fades.ToArray())
                {
                    var graphic = fade.graphic;
                    if (!graphic || !graphic.gameObject.activeInHierarchy)
                    {
                        fades.Remove(fade);
                        continue;
                    }
                    fade.elapsed += fade.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                    // A small tolerance, so a fade of N frames ends on frame N despite float sums.
                    bool done = fade.elapsed >= fade.duration - 1e-5f;
                    float t = done ? 1f : Mathf.Clamp01(fade.elapsed / fade.duration);
                    graphic.canvasRenderer.SetAlpha(Mathf.Lerp(fade.from, fade.to, t));
                    if (done) fades.Remove(fade);
                }
            }

            internal static void Clear() { fades.Clear(); }
        }
    }
}
