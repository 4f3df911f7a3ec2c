/*
 * Copies the serialized color into the named shader property of this object's renderer material
 * every frame, so any change to the field, such as one made by an animation clip, reaches the
 * shader. Awake throws if there is no Renderer on the same GameObject. Reading Renderer.material
 * gives this renderer its own material instance.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class AnimateColorToShader : MonoBehaviour
	{
		[SerializeField]
		private Color color = Color.white;
		
		[SerializeField]
		private string colorShaderProperty = String.Empty;
		
		private Material material;
		
		private void Awake()
		{
			Renderer comp = this.GetComponent<Renderer>();
			if (comp == null)
				throw new Exception("Missing renderer sibling on AnimateColorToShader component");
			
			this.material = comp.material;
		}		
		
		private void Update()
		{
			this.material.SetColor(this.colorShaderProperty, this.color);
		}
	}
}
