// Stand-in for Unity's UnityEngine.LayerMask: a 32-bit layer mask, convertible to and from int.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        /// <summary>
        /// Only built-in layers are named; unlike Unity, layer names defined in a project resolve
        /// to -1 here.
        /// </summary>
        private static readonly string[] names =
            { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer) =>
            layer >= 0 && layer < names.Length ? names[layer] : string.Empty;

        public static int NameToLayer(string layerName) =>
            string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
