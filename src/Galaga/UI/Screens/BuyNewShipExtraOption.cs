/*
 * An extra option on the game over screen. When clicked, it runs the base click handling, moves to
 * the player ship select screen and rebuilds the screen stack.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.PlayerData;

namespace Pelsara.Galaga.UI.Screens
{
  public class BuyNewShipExtraOption : ExtraOption
  {
    private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();
    
    public override bool CanBeDisplayed
    {
      get
      {
        return !HaveAlltheShips();
      }
    }

    private bool HaveAlltheShips()
    {
      return true;
    }

    protected override void OnClickOnButton()
    {
      base.OnClickOnButton();
      gameOverScreen.TransitionTo("PlayerShipSelectScreen");
      // Clearing the stack before adding the menu leaves the menu as the only screen on the stack.
      uiManagerService.Reference.ClearScreenStack();
      uiManagerService.Reference.AddScreenToStack("Menu");
    }
  }
}
