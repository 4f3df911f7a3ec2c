/*
 * Post-processing component that draws each camera frame into the destination through the assigned
 * material, with the source bound as _MainTex.
 */
namespace Pelsara.Galaga.Rendering
{
	using UnityEngine;
	
	public class Bloom : MonoBehaviour
	{
		public Material material;
		
		void OnRenderImage(RenderTexture src, RenderTexture dest)
		{
			material.SetTexture("_MainTex", src);
			Graphics.Blit(src, dest, material);
		}	
	}
}
