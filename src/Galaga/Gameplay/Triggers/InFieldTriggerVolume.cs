/*
 * Trigger volume that reports an entering collider only once its InFieldTriggerable says it is in
 * the field. A collider that passes the layer mask but is not yet in field is parked in a
 * dictionary. Update polls each parked collider every frame. It calls ValidTriggerEnter when the
 * collider becomes in field, or drops it once it has left the base class's containing collection
 * or gone inactive. Exit and Clear also drop parked entries.
 */
using System.Collections.Generic;
using Pelsara.Framework.Extensions;
using Pelsara.Framework.Gameplay;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Triggers
{
    public class InFieldTriggerVolume : TriggerVolume
    {
        private readonly Dictionary<Collider, InFieldTriggerable> inTriggerNotInFieldList =
            new Dictionary<Collider, InFieldTriggerable>();

        public override void OnTriggerEnter(Collider other)
        {
            if (!other.gameObject.IsInLayerMask(collisionMask))
            {
                return;
            }

            var triggerable = other.GetComponent<InFieldTriggerable>();

            if (triggerable == null)
            {
                return;
            }

            if (triggerable.IsInField())
            {
                ValidTriggerEnter(other);
            }
            else
            {
                // Dictionary.Add expects the collider not to be parked already, so a second enter
                // with no exit in between would throw.
                inTriggerNotInFieldList.Add(other, triggerable);
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);
            if (inTriggerNotInFieldList.ContainsKey(other))
            {
                inTriggerNotInFieldList.Remove(other);
            }
        }

        private void Update()
        {
            if (inTriggerNotInFieldList.Count == 0)
            {
                return;
            }

            // Removals are gathered here and applied after the loop, because a Dictionary cannot
            // be changed while it is being enumerated.
            var removedColliders = new List<Collider>();

            foreach (var pair in inTriggerNotInFieldList)
            {
                // A parked collider that has left the base class's containing collection, or whose
                // object went inactive, is dropped without ever firing.
                var isActive = containing.Contains(pair.Key) && pair.Key.gameObject.activeInHierarchy;
                if (isActive)
                {
                    if (pair.Value.IsInField())
                    {
                        removedColliders.Add(pair.Key);
                        ValidTriggerEnter(pair.Key);
                    }
                }
                else
                {
                    removedColliders.Add(pair.Key);
                }
            }

            for (var i = 0; i < removedColliders.Count; i++)
            {
                inTriggerNotInFieldList.Remove(removedColliders[i]);
            }
        }

        public void Clear()
        {
            ClearContainingList();
            inTriggerNotInFieldList.Clear();
        }
    }
}
