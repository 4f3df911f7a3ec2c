/*
 * Runs the trigger lifecycle by hand: Activate runs pool and spawn setup, and Deactivate unhooks
 * and notifies listeners without despawning the object.
 */
namespace Pelsara.Galaga.Gameplay.Damage
{
    public class ManualDamageTrigger : DamageTrigger
    {
        public void Activate()
        {
            OnPool();
            OnSpawn();
        }

        public void Deactivate()
        {
            Remove();
        }

        public override void Remove()
        {
            OnDespawn();
            DispatchDamageTriggerRemovedEvent();
        }

    }
}
