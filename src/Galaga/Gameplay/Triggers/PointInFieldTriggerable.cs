/*
 * Counts as in field when its object is active and a local-space point, moved into world space,
 * lies in the main camera's view as judged by IsOnViewSight.
 */
using Pelsara.Galaga.Extensions;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Triggers
{
    public class PointInFieldTriggerable : InFieldTriggerable
    {
        [SerializeField]
        [Header("If this point is in view it will trigger (See Sphere)")]
        private Vector3 centerPoint = Vector3.zero;

        public override bool IsInField()
        {
            return gameObject.activeInHierarchy &&
                Camera.main.IsOnViewSight(transform.TransformPoint(centerPoint));
        }
    }
}
