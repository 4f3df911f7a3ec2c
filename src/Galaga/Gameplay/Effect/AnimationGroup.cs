/*
 * Plays one clip name with one blend time on every PlayAnimation in the list and returns the
 * longest length any of them reports. For example, lengths 0.5, 1.2 and 0.8 give 1.2. An empty
 * list gives 0, and because the maximum starts at 0, lengths below zero also give 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class AnimationGroup : MonoBehaviour
	{
		[SerializeField]
		private List<PlayAnimation> animations = null;

		public float PlayAndReturnMaxClipLength(string clipName, float blendTime = 0f)
		{
			float maxTime = 0.0f;
			float time = 0.0f;
			
			PlayAnimation anim;
			for (int i = 0; i < this.animations.Count; i++)
			{
				anim = this.animations[i];
				time = anim.PlayAndReturnClipLength(clipName, blendTime);
				
				if (maxTime < time)
					maxTime = time;
			}
			
			return maxTime;
		}
	}
}
