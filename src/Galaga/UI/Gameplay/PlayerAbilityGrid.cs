/*
 * Keeps a fixed list of ability slot widgets in step with the player. Icons come from the first
 * ship's ability config, and each widget is bound to the controller slot with the same index.
 * Activating an ability spawns a pooled particle effect on its slot.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.UI.Gameplay
{
  public class PlayerAbilityGrid : MonoBehaviour
  {
    [SerializeField]
    private List<AbilityUISlot> abilityUISlots;

    private readonly ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();

    private AbilityType[] abilities;

    public void LinkPlayerDataToSlots(Player player)
    {
      for (int i = 0; i < abilityUISlots.Count; i++)
      {
        AbilityUISlot slot = abilityUISlots[i];
        slot.SetAbilitySlot(player.PlayerAbilityController.GetSlot(i));
      }
    }

    private void OnActiveSlotIndexChange(int abilitySlot)
    {
      // A fresh particle object is taken from the pool on each activation. A negative slot index
      // leaves it unparented wherever the pool placed it.
      Transform particles = SimplePool.SpawnType(GameplayPoolType.AbilitySlotsParticles).transform;
      particles.localScale = Vector3.one;

      if (abilitySlot >= 0)
        particles.SetParent(abilityUISlots[abilitySlot].transform, false);
    }

    public void SetAbilitySlotIcons(List<PlayerShip> playerShips)
    {
      // Abilities index the slots directly, so the first ship must not list more abilities than
      // there are slots.
      abilities = playerShips[0].PlayerShipConfig.AbilityTypes;
      for (int i = 0; i < abilities.Length; i++)
      {
        abilityUISlots[i].SetIcon(configService.Reference.Config.AbilitiesConfig.GetAbilityConfig(abilities[i]).AbilitySprite);
      }
    }

    public void UnlinkPlayerDataToSlots()
    {
      for (int i = 0; i < abilityUISlots.Count; i++)
      {
        abilityUISlots[i].ResetAbilitySlot();
      }
    }

    public void Refresh()
    {
      for (int i = 0; i < abilityUISlots.Count; i++)
      {
        abilityUISlots[i].Refresh();
      }
    }

    public void AbilityActivated(int abilitySlot)
    {
      OnActiveSlotIndexChange(abilitySlot);
    }
  }
}
