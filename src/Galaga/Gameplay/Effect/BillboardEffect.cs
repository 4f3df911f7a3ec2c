/*
 * Each frame, turns this object to look along the direction from the main camera to the object,
 * with x set to zero, so the object only tilts about its x axis. The camera transform is cached in
 * Awake, so a main camera must exist by then.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
	public class BillboardEffect : MonoBehaviour
	{
		private Transform mainCameraTransform = null;
		
        private void Awake ()
        {
			mainCameraTransform = Camera.main.transform;
        }
 
        private void Update()
        {
			Vector3 lookDirection = base.transform.position - mainCameraTransform.position;
			lookDirection.x = 0.0f;
            base.transform.rotation = Quaternion.LookRotation( lookDirection );
        }
	}
}
