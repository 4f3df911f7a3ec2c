/*
 * Moves a renderer's main texture offset each frame by scrollSpeed times the frame time.
 * useRealTime picks unscaled time, which keeps scrolling while Time.timeScale is zero.
 */
using UnityEngine;

namespace Pelsara.Galaga.Rendering
{
    public class UVScroller : MonoBehaviour
    {
        [SerializeField]
        private Vector2 scrollSpeed;
        [SerializeField]
        private bool useRealTime;

        private Renderer meshRenderer;
        private Vector2 textureOffset = Vector2.zero;
        private float time;

        private void Awake()
        {
            meshRenderer = GetComponent<Renderer>();
        }

        private void Update()
        {
            if(useRealTime)
            {
                time = Time.unscaledDeltaTime;
            }
            else
            {
                time = Time.deltaTime;
            }

            // The remainder keeps each offset between -1 and 1. For example, 0.9 + 0.2 = 1.1
            // becomes 0.1. A negative speed stays negative because C# % keeps the sign.
            textureOffset.x = (textureOffset.x + time * scrollSpeed.x) % 1.0f;
            textureOffset.y = (textureOffset.y + time * scrollSpeed.y) % 1.0f;
            

            // Reading Renderer.material gives this renderer its own material instance, so shared
            // materials are left unchanged.
            meshRenderer.material.mainTextureOffset = textureOffset;
        }
    }
}
