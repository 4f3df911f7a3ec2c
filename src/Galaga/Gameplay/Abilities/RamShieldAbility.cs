/*
 * Gives the player a ram shield for the configured duration. Activation saves the current move
 * speed, swaps in the config's movement speed and sets HasRamShield; deactivation writes the saved
 * speed back and clears the flag. The flicker object is shown on activation and toggled by the
 * flicker callbacks.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data.Ability;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class RamShieldAbility : BaseAbility<RamShieldSlotConfig>
    {
        [SerializeField]
        private GameObject flickerGameObject;

        private float originalSpeed;

        protected override bool AutoDeactivate { get { return true; } }
        protected override float Duration { get { return AbilitySlotConfig.duration; } }
        public override AbilityType AbilityType { get { return AbilityType.RamShield; } }

        protected override void OnActivate()
        {
            // OnDeactivate restores this saved speed, so it must be read before the config speed
            // overwrites it.
            originalSpeed = gameplayService.Reference.Player.PlayerShipMovement.MoveSpeed;
            gameplayService.Reference.Player.PlayerShipMovement.MoveSpeed = AbilitySlotConfig.movementSpeed;
            gameplayService.Reference.Player.HasRamShield = true;

            flickerGameObject.SetActive(true);
        }

        protected override void OnFlickerShow()
        {
            flickerGameObject.SetActive(true);
        }

        protected override void OnFlickerHide()
        {
            flickerGameObject.SetActive(false);
        }

        protected override void OnDeactivate()
        {
            gameplayService.Reference.Player.PlayerShipMovement.MoveSpeed = originalSpeed;
            gameplayService.Reference.Player.HasRamShield = false;
            flickerGameObject.SetActive(false);
        }
    }
}
