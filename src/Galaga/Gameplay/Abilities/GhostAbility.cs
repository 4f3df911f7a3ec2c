/*
 * Turns the player ship into a ghost for the configured duration. On activation, the current
 * renderer material is cached and replaced, and collisions between the player and enemy layers are
 * switched off. On deactivation, both are restored and an explosion of reemergenceRadius is
 * spawned at the ship. Flicker callbacks swap between the ghost and cached materials.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class GhostAbility : BaseAbility<GhostSlotConfig>
    {
        [SerializeField]
        private AbilityType abilityType;

        [SerializeField]
        GameplayPoolType explosionType;

        [SerializeField]
        private Material ghostMaterial;

        private Material cachedMaterial;

        private bool isActive;

        public override AbilityType AbilityType { get { return abilityType; } }
        protected override bool AutoDeactivate { get { return true; } }
        protected override float Duration { get { return AbilitySlotConfig.duration; } }

        protected override void OnActivate()
        {
            cachedMaterial = playerShip.PlayerShipRenderer.material;
            SetGhostMaterial();
            isActive = true;
            // IgnoreLayerCollision acts on the layers as a whole, so every object on those two
            // layers stops colliding until OnDeactivate turns it back on.
            Physics.IgnoreLayerCollision(Layers.PLAYER, Layers.ENEMY, true);
        }

        protected override void OnDeactivate()
        {
            ResetMaterial();
            Physics.IgnoreLayerCollision(Layers.PLAYER, Layers.ENEMY, false);

            // isActive is cleared after the explosion, so a second deactivation without a new
            // activation does not spawn another one.
            if (isActive)
            {
                var explosion = SimplePool.SpawnType<GameplayPoolType>(explosionType, playerShip.transform.position).GetComponent<ExplosionDamage>();
                explosion.Explode(AbilitySlotConfig.reemergenceRadius);
                isActive = false;
            }
        }

        protected override void OnFlickerHide()
        {
            SetGhostMaterial();
        }

        protected override void OnFlickerShow()
        {
            ResetMaterial();
        }

        private void SetGhostMaterial()
        {
            playerShip.PlayerShipRenderer.material = ghostMaterial;
        }

        private void ResetMaterial()
        {
            playerShip.PlayerShipRenderer.material = cachedMaterial;
        }
    }
}
