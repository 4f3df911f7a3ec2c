using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Ship.Player;

using UnityEngine;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.Data;

/// <summary>
/// Holds at most one live ability for the ship and clears it when that ability reports it has
/// deactivated.
/// </summary>
public class AbilityContainer
{
    private BaseAbility ability;

    public AbilityContainer()
    {
    }

    /// <summary>
    /// AbilityType.None activates nothing and returns null, so callers must handle null.
    /// </summary>
    public BaseAbility ActivateAbility(AbilityType abilityType, PlayerShip playerShip)
    {
        if (abilityType == AbilityType.None)
        {
            return null;
        }

        // Any earlier ability held here is replaced without being force-deactivated first.
        ability = this.GetAbility(abilityType);
        ability.Activate(playerShip);
        // Subscribed after Activate, so a deactivation raised inside Activate would not reach this
        // container.
        ability.OnDeactivatedEvent += new BaseAbility.DeactivatedDelegate(this.AbilityDeactivated);

        return ability;
    }
    
    public void ForceDeactivate()
    {
        if (ability != null)
        {
            ability.ForceDeactivate();
        }
    }

    /// <summary>
    /// Takes an instance from the pool keyed by ability type; the pooled object must carry a
    /// BaseAbility component.
    /// </summary>
    private BaseAbility GetAbility(AbilityType abilityType)
    {
        return SimplePool.SpawnType<AbilityType>(abilityType).GetComponent<BaseAbility>();
    }
    
    /// <summary>
    /// Unsubscribing lets the pooled ability be reused later without calling back into this
    /// container. An earlier ability that ends after being replaced leaves the live one held.
    /// </summary>
    private void AbilityDeactivated(BaseAbility baseAbility)
    {
        if (ability == baseAbility)
        {
            ability = null;
        }
        baseAbility.OnDeactivatedEvent -= new BaseAbility.DeactivatedDelegate(this.AbilityDeactivated);
    }
}
