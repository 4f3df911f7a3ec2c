// Stand-in for Unity's UnityEngine.Canvas, RenderMode and CanvasRenderer: values only, nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private int m_SortingOrder;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }

    /// <summary>Holds the alpha a Graphic is drawn with (what Graphic.CrossFadeAlpha fades).</summary>
    public sealed class CanvasRenderer : Component
    {
        [SerializeField] private float m_Alpha = 1f;

        public float GetAlpha() => m_Alpha;
        public void SetAlpha(float alpha) { m_Alpha = alpha; }
    }
}
