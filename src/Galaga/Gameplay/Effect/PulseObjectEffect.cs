/*
 * On Start, tweens this object's scale to targetScale over duration and back again forever with an
 * InOutQuad ease.
 */
using DG.Tweening;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class PulseObjectEffect : MonoBehaviour
	{
		#region Inspector
		[SerializeField] private float targetScale = .5f;
		[SerializeField] private float duration = .3f;
		#endregion
		private Tweener scaleTween;

		private void Start()
		{
			scaleTween = transform.DOScale(targetScale, duration);
			// A loop count of -1 repeats without end, and Yoyo plays each loop backwards after
			// forwards.
			scaleTween.SetLoops(-1, LoopType.Yoyo);
			scaleTween.SetEase(Ease.InOutQuad);
		}
	}
}
