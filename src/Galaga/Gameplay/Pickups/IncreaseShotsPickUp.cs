/*
 * Raises the player's shot count by one when picked up. It then shows a localized message at the
 * pickup's position, tinted with the pickup's text color.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.UI.InGame;

namespace Pelsara.Galaga.Gameplay.Pickups
{
    public class IncreaseShotsPickUp : PickUp
    {
        private const string SHOTS_INCREASED_KEY = "ShotsIncreaseText";
        
        private ServiceReference<ILocalizationService> localizationService;
        
        protected override void PickedUp()
        {
            base.PickedUp();
            gameplayController.Reference.Player.IncreaseShotCount(1);
            var displayInstance = messageDisplayService.Reference.Show(transform.position, new UnityEngine.Vector3(1,1,1), MessageType.StraightMessage, 0f, new []{localizationService.Reference.GetString(SHOTS_INCREASED_KEY)});
            displayInstance.ChangeColor(pickupTextColor);
        }
    }
}
