/*
 * Post-processing component that blits each camera frame through a material. It passes the source
 * texture and a pixel grid of PixelAmount columns, with the row count scaled by the main camera's
 * height-to-width ratio.
 */
namespace Pelsara.Galaga.Rendering
{
    using UnityEngine;

    public class CRT : MonoBehaviour
    {
        public Material material;
        private float PixelWidth;
        private float PixelHeight;

        [SerializeField]
        private float PixelAmount = 500;
        float aspectRatio = 1;

        void Awake()
        {
            // The ratio is read only once, here. For a portrait screen 1080 wide and 1920 high it
            // is about 1.78, so 500 columns give about 889 rows.
            aspectRatio = (float)Camera.main.pixelHeight / (float)Camera.main.pixelWidth;
        }

        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            PixelWidth = PixelAmount;
            PixelHeight = PixelWidth * aspectRatio;

            material.SetTexture("_MainTex", src);          
            material.SetFloat("_PixelWidth", PixelWidth);
            material.SetFloat("_PixelHeight", PixelHeight);

            Graphics.Blit(src, dest, material);
        }
    }
}
