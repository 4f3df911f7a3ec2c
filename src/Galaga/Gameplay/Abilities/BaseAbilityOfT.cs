/*
 * Adds typed access to the ability's current upgrade values. Each read of AbilitySlotConfig asks
 * the upgrade factory for this ability's upgrade on the player's ship and casts the current
 * level's slot config to T, so values follow upgrades that finish after activation. It needs
 * playerShip, so it works only after Activate.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public abstract class BaseAbility<T> : BaseAbility
        where T : AbilitySlotConfig
    {
        private T abilitySlotConfig;
        
        protected AbilityUpgrade AbilityUpgrade
        {
            get
            {
                ServiceReference<AbilityUpgradeFactory> abilityUpgradeFactory = default(ServiceReference<AbilityUpgradeFactory>);
                
                return abilityUpgradeFactory.Reference.GetAbility(playerShip.PlayerShipConfig.PlayerShipType, AbilityType);
            }
        }

        protected T AbilitySlotConfig
        {
            get
            {
                abilitySlotConfig = AbilityUpgrade.GetCurrentValue<T>();
            
                return abilitySlotConfig;
            }
        }
    }
}
