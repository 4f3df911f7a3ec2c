// Stand-in for Unity's UnityEngine.Material and Shader: named shader properties kept in dictionaries, render
// queue, texture offset/scale. Materials are assets, shared until a Renderer instances them. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private const string MainTex = "_MainTex";

        [SerializeField] private Shader m_Shader;
        [SerializeField] private int m_CustomRenderQueue = -1;
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        private Material() : this(Shader.Find("Standard")) { }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_CustomRenderQueue = source.m_CustomRenderQueue;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        // Unset, the queue is the shader's (Geometry, 2000, for every stand-in shader).
        public int renderQueue
        {
            get { return m_CustomRenderQueue >= 0 ? m_CustomRenderQueue : 2000; }
            set { m_CustomRenderQueue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture(MainTex); } set { SetTexture(MainTex, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTex); } set { SetTextureOffset(MainTex, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale(MainTex); } set { SetTextureScale(MainTex, value); } }

        /// <summary>
        /// Unlike Unity, which answers from the shader's declared properties, this stub returns
        /// true only for names already set through a colour, float, int, vector or texture setter.
        /// Texture offsets and scales do not count.
        /// </summary>
        public bool HasProperty(string name) =>
            colors.ContainsKey(name) || floats.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name);

        public void SetColor(string name, Color value) { colors[name ?? string.Empty] = value; }
        public Color GetColor(string name) => colors.TryGetValue(name ?? string.Empty, out var c) ? c : Color.white;

        public void SetFloat(string name, float value) { floats[name ?? string.Empty] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name ?? string.Empty, out var f) ? f : 0f;

        // Unity keeps integer properties as floats.
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) => (int)GetFloat(name);

        public void SetVector(string name, Vector4 value) { vectors[name ?? string.Empty] = value; }
        public Vector4 GetVector(string name) => vectors.TryGetValue(name ?? string.Empty, out var v) ? v : Vector4.zero;

        public void SetTexture(string name, Texture value) { textures[name ?? string.Empty] = value; }
        public Texture GetTexture(string name) => textures.TryGetValue(name ?? string.Empty, out var t) ? t : null;

        public void SetTextureOffset(string name, Vector2 value) { offsets[name ?? string.Empty] = value; }
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name ?? string.Empty, out var o) ? o : Vector2.zero;

        public void SetTextureScale(string name, Vector2 value) { scales[name ?? string.Empty] = value; }
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name ?? string.Empty, out var s) ? s : Vector2.one;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        private Shader() { }

        // Every name finds a shader (one object per name).
        public static Shader Find(string name)
        {
            // Unlike Unity, which returns null for a shader name it cannot find, this stub returns
            // null only for a null name and otherwise creates the shader on the first request.
            if (name == null) return null;
            lock (found)
            {
                if (!found.TryGetValue(name, out var shader))
                {
                    shader = new Shader { name = name };
                    found[name] = shader;
                }
                return shader;
            }
        }
    }
}
