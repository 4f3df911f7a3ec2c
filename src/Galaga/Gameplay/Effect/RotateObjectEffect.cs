/*
 * Rotates this object about rotationAxis in its local space by rotationSpeed degrees per second,
 * using scaled or unscaled frame time.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class RotateObjectEffect : MonoBehaviour
	{
		#region Inspector
		[SerializeField] private Vector3 rotationAxis = Vector3.right;
		[SerializeField] private float rotationSpeed = 1;
		[SerializeField] private bool useUnscaledTime;
		#endregion
		private Transform cachedTransform;
		private Quaternion rotationQuaternion = Quaternion.identity;

		private void Start()
		{
			cachedTransform = this.transform;
		}

		private void Update()
		{
			if (this.useUnscaledTime)
			{
				// Unscaled time keeps it turning while Time.timeScale is 0; speed 90 with a 0.016
				// second frame gives 1.44 degrees.
				rotationQuaternion = Quaternion.AngleAxis(this.rotationSpeed * Time.unscaledDeltaTime, rotationAxis);
			}
			else
			{
				rotationQuaternion = Quaternion.AngleAxis(this.rotationSpeed * Time.deltaTime, rotationAxis);
			}
			
			// Multiplying on the right applies the step about the object's own local axis.
			cachedTransform.localRotation = cachedTransform.localRotation * rotationQuaternion;
		}
	}
}
