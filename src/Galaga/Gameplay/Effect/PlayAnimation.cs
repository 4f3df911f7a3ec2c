/*
 * Plays every animation state whose name ends with the given clip name on all Animation components
 * below this object. It returns the longest matching clip length, so a caller can wait for the
 * whole effect.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class PlayAnimation : MonoBehaviour
	{
	#region Internal_Visual_Logic
		private Animation [] Animations
		{
			get
			{
				// Searches the children again, including inactive ones, on every read.
				return GetComponentsInChildren<Animation>(true);
			}
		}
	
		public float PlayAndReturnClipLength (string clipName, float blendTime = 0f)
		{
			Animation [] targets = Animations;
			float maxLength = 0.0f;
			foreach (Animation target in targets)
			{
				foreach (AnimationState state in target)
				{
					// Suffix match: "Explode" also matches a state named "Ship_Explode"; with no
					// match the method returns 0.
					if (state.name.EndsWith(clipName))
					{
						Play (target, state, blendTime);
						float clipLength = state.length;
						if (maxLength < clipLength)
						{
							maxLength = clipLength;
						}
					}
				}
			}
			return maxLength;
		}
		
		private void Play (Animation animation, AnimationState state, float blendTime)
		{
			// A blend time under 0.01 counts as none and plays at once; otherwise the clip
			// cross-fades over that time.
			if (blendTime < 0.01f)
			{
				animation.Play (state.name);
			}
			else
			{
				animation.CrossFade (state.name, blendTime);
			}
		}

		#endregion
	}
}
