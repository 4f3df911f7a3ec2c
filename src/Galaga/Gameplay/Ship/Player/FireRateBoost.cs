using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Abilities;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    /// <summary>
    /// A timed boost set up on a pickup: multiplies the fire rate of every player cannon for a
    /// number of seconds, both taken from the selected ship's FireRate upgrade level.
    /// </summary>
    [Serializable]
    public class FireRateBoost
    {
        [SerializeField] private BoostType boostType = BoostType.Firerate;

        private ServiceReference<AbilityUpgradeFactory> abilityUpgradeFactory;
        private ServiceReference<GameDataController> gameDataController;

        public BoostType BoostType
        {
            get { return boostType; }
        }

        /// <summary>
        /// 2 fires twice as often while the boost lasts.
        /// </summary>
        public float Multiplier
        {
            get { return SlotConfig.fireRateMultiplier; }
        }

        public float Duration
        {
            get { return SlotConfig.fireRatePickUpDuration; }
        }

        /// <summary>
        /// Read afresh on every use, as abilities read their slot config, so a finished upgrade
        /// counts at once.
        /// </summary>
        private FireRateSlotConfig SlotConfig
        {
            get
            {
                PlayerShipType playerShipType = gameDataController.Reference.GameData.SelectedPlayerShip.PlayerShipType;
                return abilityUpgradeFactory.Reference.GetAbility(playerShipType, AbilityType.FireRate).GetCurrentValue<FireRateSlotConfig>();
            }
        }
    }
}
