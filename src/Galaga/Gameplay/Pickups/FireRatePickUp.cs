/*
 * Applies its serialized fire-rate boost to the player ship when picked up. It then shows a
 * localized message at the pickup's position, tinted with the pickup's text color.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.UI.InGame;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Pickups
{
    public class FireRatePickUp : PickUp
    {
        private const string FIRE_RATE_IMPROVED_KEY = "FireRateImprovedText";
        
        [SerializeField] private FireRateBoost boostConfiguration;
        
        private ServiceReference<ILocalizationService> localizationService;

        protected override void PickedUp()
        {
            base.PickedUp();
            gameplayController.Reference.Player.BoostController.Add(boostConfiguration);
            // The message is placed at the pickup's position before Remove despawns it.
            var displayInstance = messageDisplayService.Reference.Show(transform.position, new Vector3(1,1,1), MessageType.StraightMessage, 0f, new []{localizationService.Reference.GetString(FIRE_RATE_IMPROVED_KEY)});
            displayInstance.ChangeColor(pickupTextColor);
        }
    }
}
