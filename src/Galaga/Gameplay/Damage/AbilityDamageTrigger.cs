/*
 * Defines a damage trigger whose Remove first announces the removal through the removed event and
 * then runs its own OnDespawn, without calling the pool.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Extensions;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class AbilityDamageTrigger : DamageTrigger
    {
        public AbilityDamageTrigger()
        {
        }

        public override void Remove()
        {
            DispatchDamageTriggerRemovedEvent();

            OnDespawn();
        }
    }
}
