/*
 * Shows a badge with the number of pending upgrade notifications for the currently selected ship,
 * recomputed each time the object is enabled. The count covers every ability type of the ship plus
 * its general upgrade, so it ranges from zero to the number of ability types plus one.
 */
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;

namespace Pelsara.Galaga.UI
{
  public class NotificationCount : MonoBehaviour
  {
    [SerializeField]
    private Text numberLabel;

    [SerializeField] 
    private Image backgroundImage;

    private readonly ServiceReference<GameDataController> gameDataController = new ServiceReference<GameDataController>();
    private readonly ServiceReference<AbilityUpgradeFactory> abilityUpgradeFactory = new ServiceReference<AbilityUpgradeFactory>();

    private int notificationCount;


    private void OnEnable()
    {
      notificationCount = GetNotificationCount();

      numberLabel.text = notificationCount.ToString();
      // At zero, both the number and its background are hidden. For example, three abilities with
      // one notifying, plus a notifying general upgrade, shows 2.
      numberLabel.gameObject.SetActive(notificationCount > 0);
      backgroundImage.gameObject.SetActive(notificationCount > 0);
    }

    private int GetNotificationCount()
    {   
      PlayerShipConfig playerShip = gameDataController.Reference.GameData.SelectedPlayerShip;
      var count = 0;

      for (int i = 0; i < playerShip.AbilityTypes.Length; i++)
      {
        AbilityUpgrade ability = abilityUpgradeFactory.Reference.GetAbility(playerShip.PlayerShipType, playerShip.AbilityTypes[i]);
        if (ability.HasNotification())
        {
          count++;
        }
      }

      AbilityUpgrade generalAbility = abilityUpgradeFactory.Reference.GetAbility(playerShip.PlayerShipType, playerShip.GeneralUpgradeAbility);
      if (generalAbility.HasNotification())
      {
        count++;
      }

      return count;
    }
  }
}
