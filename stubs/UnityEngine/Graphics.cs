// Stand-in for Unity's UnityEngine.Graphics, RenderSettings, LensFlare and Gizmos: values only, nothing is drawn.
namespace UnityEngine
{
    public static class Graphics
    {
        internal static int blitCount;

        /// <summary>
        /// Both overloads only add one to blitCount; dest keeps its contents, while Unity's Blit
        /// copies source into dest, through mat when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { blitCount++; }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { blitCount++; }
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static bool fog;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;

        internal static void ResetToDefaults()
        {
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogStartDistance = 0f;
            fogEndDistance = 300f;
        }
    }

    public sealed class LensFlare : Behaviour
    {
        [SerializeField] private float m_Brightness = 1f;
        [SerializeField] private float m_FadeSpeed = 3f;
        [SerializeField] private Color m_Color = Color.white;

        private LensFlare() { }

        public float brightness { get { return m_Brightness; } set { m_Brightness = value; } }
        public float fadeSpeed { get { return m_FadeSpeed; } set { m_FadeSpeed = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
