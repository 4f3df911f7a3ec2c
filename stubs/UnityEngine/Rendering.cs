// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer, MeshFilter and Mesh (values only, nothing is drawn),
// plus the per-frame rendering messages: OnBecameVisible/OnBecameInvisible (a renderer is visible while its
// bounds' centre is in the main camera's view) and OnRenderImage on enabled cameras.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        // Slots holding this renderer's own material (instanced by .material(s) or assigned through it).
        private bool[] owned;
        internal bool visible;

        protected Renderer()
        {
            RenderingHooks.EnsureHooked();
        }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public bool isVisible => visible;

        public Material sharedMaterial
        {
            get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetSlot(0, value, false); }
        }

        public Material[] sharedMaterials
        {
            get { return m_Materials == null ? new Material[0] : (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                owned = new bool[m_Materials.Length];
            }
        }

        // The renderer's own copy of its first material, made on first access (Unity's behaviour).
        public Material material
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0 || m_Materials[0] == null)
                    SetSlot(0, new Material(Shader.Find("Standard")), true);
                return Instance(0);
            }
            set { SetSlot(0, value, true); }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials == null) m_Materials = new Material[0];
                var result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                owned = new bool[m_Materials.Length];
                for (int i = 0; i < owned.Length; i++) owned[i] = true;
            }
        }

        private void SetSlot(int index, Material value, bool own)
        {
            if (m_Materials == null || m_Materials.Length <= index)
            {
                var grown = new Material[index + 1];
                if (m_Materials != null) Array.Copy(m_Materials, grown, m_Materials.Length);
                m_Materials = grown;
            }
            m_Materials[index] = value;
            EnsureOwned();
            owned[index] = own;
        }

        private void EnsureOwned()
        {
            if (owned == null || owned.Length != m_Materials.Length)
            {
                var o = new bool[m_Materials.Length];
                if (owned != null) Array.Copy(owned, o, Math.Min(owned.Length, o.Length));
                owned = o;
            }
        }

        private Material Instance(int index)
        {
            EnsureOwned();
            Material m = m_Materials[index];
            if (m == null || owned[index]) return m;
            var copy = new Material(m);
            copy.name = m.name + " (Instance)";
            m_Materials[index] = copy;
            owned[index] = true;
            return copy;
        }

        // World-space axis-aligned bounds of the local bounds (mesh bounds, or a unit cube) under the transform.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Vector3 centre = transform.TransformPoint(local.center);
                Vector3 e = local.extents;
                Vector3 x = transform.TransformVector(new Vector3(e.x, 0f, 0f));
                Vector3 y = transform.TransformVector(new Vector3(0f, e.y, 0f));
                Vector3 z = transform.TransformVector(new Vector3(0f, 0f, e.z));
                var ext = new Vector3(
                    Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                    Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y),
                    Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
                return new Bounds(centre, ext * 2f);
            }
        }

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.one);
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            var filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            if (mesh != null)
            {
                Bounds b = mesh.bounds;
                if (b.size != Vector3.zero) return b;
            }
            return base.LocalBounds();
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private bool meshOwned;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; meshOwned = false; }
        }

        // The filter's own copy of its mesh, made on first access (Unity's behaviour).
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); meshOwned = true; }
                if (!meshOwned)
                {
                    var copy = new Mesh(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy;
                    meshOwned = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; meshOwned = true; }
        }
    }

    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Vector2[] uvArray = new Vector2[0];
        private int[] triangleArray = new int[0];
        private Bounds meshBounds;

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            vertexArray = (Vector3[])source.vertexArray.Clone();
            uvArray = (Vector2[])source.uvArray.Clone();
            triangleArray = (int[])source.triangleArray.Clone();
            meshBounds = source.meshBounds;
        }

        public int vertexCount => vertexArray.Length;

        // Setting vertices recalculates the bounds, as Unity does.
        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set { vertexArray = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvArray.Clone(); }
            // Takes an array of any length. Unity reports an error when the array's size differs
            // from the vertex count.
            set { uvArray = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])triangleArray.Clone(); }
            // Stores any index list as given. Unity reports an error and rejects the assignment
            // when an index refers past the vertex array.
            set { triangleArray = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Bounds bounds
        {
            get { return meshBounds; }
            set { meshBounds = value; }
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0) { meshBounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = vertexArray[0], max = vertexArray[0];
            foreach (var v in vertexArray)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            meshBounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    // Subscribes the rendering messages to the engine's frame once a Renderer or Camera exists.
    internal static class RenderingHooks
    {
        private static RenderTexture source, destination;

        static RenderingHooks()
        {
            StandIn.Engine.PostLateUpdate += PostLateUpdate;
            StandIn.Engine.Resetting += Reset;
        }

        internal static void EnsureHooked() { }

        private static void Reset()
        {
            source = destination = null;
            Camera.ForgetMain();
            RenderSettings.ResetToDefaults();
            Graphics.blitCount = 0;
        }

        private static void PostLateUpdate()
        {
            Camera main = Camera.main;
            foreach (var r in StandIn.Runtime.Live<Renderer>())
            {
                bool active = r.enabled && r.gameObject.activeInHierarchy;
                bool seen = active && main != null && main.Sees(r.bounds.center);
                if (seen == r.visible) continue;
                r.visible = seen;
                StandIn.Runtime.SendToObject(r.gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible", true);
            }

            foreach (var camera in StandIn.Runtime.Live<Camera>())
            {
                if (!StandIn.Runtime.IsActive(camera)) continue;
                int w = Math.Max(1, camera.pixelWidth), h = Math.Max(1, camera.pixelHeight);
                if (source == null || source.width != w || source.height != h)
                {
                    source = new RenderTexture(w, h, 24) { name = "OnRenderImage source" };
                    destination = new RenderTexture(w, h, 24) { name = "OnRenderImage destination" };
                }
                // The source texture holds no rendered image, and cameras of the same pixel size
                // share the same source and destination pair. In Unity the source holds what that
                // camera rendered.
                StandIn.Runtime.SendToObject(camera.gameObject, "OnRenderImage", false, source, destination);
            }
        }
    }
}
