/*
 * Uses its TriggerVolume to tell objects they have left the play field, and converts between
 * viewport and world positions with the game camera. When a collider exits the volume, every
 * IOnLeftField on that collider's object or its children gets LeftField called.
 */
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Gameplay.Ship;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay
{
	[RequireComponent(typeof(TriggerVolume))]
	public class FieldController : MonoBehaviour
	{
		#region Inspector
		
		[SerializeField] private Camera gameCamera;
		
		#endregion

		private TriggerVolume triggerVolume;
		
		private void Awake()
		{
			triggerVolume = GetComponent<TriggerVolume>();
		}

		private void OnEnable()
		{
			// The subscription lasts only while this component is enabled.
			triggerVolume.OnTriggerExitEvent += OnTriggerVolumeExit;
		}

		private void OnDisable()
		{
			triggerVolume.OnTriggerExitEvent -= OnTriggerVolumeExit;
		}

		private void OnTriggerVolumeExit(TriggerVolume volume, Collider collider)
		{
			IOnLeftField[] iOnLeftFieldSet = collider.GetComponentsInChildren<IOnLeftField>();
			foreach (IOnLeftField iOnLeftField in iOnLeftFieldSet)
			{
				iOnLeftField.LeftField();
			}
		}

		public Vector3 GetScreenPosition(Vector2 initialPosition)
		{
			// The viewport depth comes from the world origin, so (0.5, 0.5) maps to the middle of
			// the view on the plane at the origin's distance from the camera.
			Vector3 newPosition = gameCamera.WorldToViewportPoint(new Vector3(0, 0, 0));
			newPosition.x = initialPosition.x;
			newPosition.y = initialPosition.y;

			return gameCamera.ViewportToWorldPoint(newPosition);
		}

		public Vector3 GetScreenPositionFromWorld(Vector3 position)
		{
			// Returns viewport coordinates, 0 to 1 across the camera view, not pixels.
			return gameCamera.WorldToViewportPoint(position);
		}
	}
}
