using UnityEngine;

namespace Pelsara.Galaga.Utilities
{
    /// <summary>
    /// A copy of the RenderSettings values a screen changes, so they can be put back later.
    /// </summary>
    public class LocalRenderSettings
    {
        public Color ambientLightColor;
        public Color fogColor;
        public float fogStart;
        public float fogEnd;

        /// <summary>
        /// Writes the stored values back to RenderSettings.
        /// </summary>
        public void Apply()
        {
            RenderSettings.ambientLight = ambientLightColor;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogStartDistance = fogStart;
            RenderSettings.fogEndDistance = fogEnd;
        }
    }
}
