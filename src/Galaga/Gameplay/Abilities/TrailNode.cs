/*
 * Represents one link of the trail: an electric beam drawn from this node to an end point, plus a
 * box collider stretched along that segment so it can register hits. SetConnection sets the end
 * point and shows the beam. Update resizes the collider whenever the end point moves.
 * SetSelfDestruction starts a timer that despawns the node and then reports it through the
 * callback, and OnDespawn stops that timer.
 */
using System;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class TrailNode : MonoBehaviour, IOnDespawn
    {
        [SerializeField]
        private BoxCollider edgeCollider;

        [SerializeField]
        private ElectricBeam beam;

        private Transform endPoint;

        private Vector3 previousPositionEndPoint;

        private Routine selfDestructRoutine;

        public void SetConnection(Transform endPoint)
        {
            Show();

            this.endPoint = endPoint;
            beam.SetTransforms(transform, endPoint);
        }

        public void SetSelfDestruction(float duration, Action<TrailNode> onSelfDestruct)
        {
            selfDestructRoutine = Routine.WaitForSeconds(duration, () =>
            {
                SelfDestruct(onSelfDestruct);
            });
        }

        public void OnDespawn()
        {
            if (selfDestructRoutine != null)
            {
                selfDestructRoutine.Stop();
            }
        }

        void Update()
        {
            // Skips work when no collider or end point is set, or when the end point has not moved
            // since the last resize.
            if (edgeCollider == null || endPoint == null || previousPositionEndPoint == endPoint.transform.position)
            {
                return;
            }

            previousPositionEndPoint = endPoint.transform.position;

            float euclideanDistance;

            edgeCollider.transform.LookAt(endPoint);

            euclideanDistance = (transform.position - endPoint.position).magnitude;

            // The box's depth spans the segment and its centre sits halfway: at distance 15,
            // size.z is 15 and center.z is 7.5, after LookAt turns the collider's Z toward the end
            // point.
            edgeCollider.size = new Vector3(edgeCollider.size.x, edgeCollider.size.y, euclideanDistance);
            edgeCollider.center = new Vector3(edgeCollider.center.x, edgeCollider.center.y, euclideanDistance / 2.0f);
        }

        private void SelfDestruct(Action<TrailNode> onSelfDestruct)
        {
            SimplePool.Despawn(this.gameObject);

            if (onSelfDestruct != null)
            {
                onSelfDestruct(this);
            }
        }

        public void Show()
        {
            beam.gameObject.SetActive(true);
        }

        public void Hide()
        {
            beam.gameObject.SetActive(false);
        }
    }
}
