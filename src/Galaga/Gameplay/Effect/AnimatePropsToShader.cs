/*
 * Copies the serialized opacity into the named float property of this object's renderer material
 * every frame, so any change to the field, such as one made by an animation clip, reaches the
 * shader. Awake throws if there is no Renderer on the same GameObject. Reading Renderer.material
 * gives this renderer its own material instance.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class AnimatePropsToShader : MonoBehaviour
	{
		[SerializeField]
		private float opacity = 1.0f;
		
		[SerializeField]
		private string opacityShaderProperty = String.Empty;
		
		private Material material;
		
		private void Awake()
		{
			Renderer comp = this.GetComponent<Renderer>();
			if (comp == null)
				throw new Exception("Missing renderer sibling on AnimatePropsToShader component");

			this.material = comp.material;
			
		}
		
		private void Update()
		{
			this.material.SetFloat(this.opacityShaderProperty, this.opacity);
		}
	}
}
