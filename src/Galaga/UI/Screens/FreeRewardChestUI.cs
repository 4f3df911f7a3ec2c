/*
 * Shows the main menu's free reward chest: a countdown while it refills and a claim button once it
 * is ready. Initialization takes the chest from its service, hooks the button and builds the chest
 * visual. Each enable opens or closes the visual from the chest state, then starts a routine that
 * refreshes the text and button every second until the object is disabled. Claiming loads the
 * chest's coin, highscore-bonus and warp capsule amounts into the gacha configs and reveals them
 * on the gacha screen. When that screen closes, the chest is claimed and reset and the visual
 * closes again.
 */
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Extensions;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.FreeRewardChest;
using Pelsara.Galaga.RewardBox;
using Pelsara.Implementation.GameAnalytic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    public class FreeRewardChestUI : MonoBehaviour, IOnScreenInitialize
    {
        [SerializeField]
        private Text timeDisplay;
        [SerializeField]
        private Button claimRewardButton;

        [SerializeField]
        private Transform rewardChestTransform;
        [SerializeField]
        private GameObject rewardBoxPrefab;

        [SerializeField]
        private GameObject timer; 

        [SerializeField]
        private ButtonAnimator buttonAnimator; 

        /// <summary>
        /// Created once in OnScreenInitialize and hidden while the gacha screen reveals the reward.
        /// </summary>
        private RewardBoxVisual rewardBoxVisual;

        private ServiceReference<FreeRewardChestService> freeRewardChestService;
        private ServiceReference<ILocalizationService> localizationService;
        private ServiceReference<ConfigService> configService;
        private ServiceReference<DeltaDnaGameAnalytic> gameAnalytics;
        private FreeRewardChest freeRewardChest;

        private Routine updateTextAndButtonRoutine;

        #region IOnScreenInitialize

        public void OnScreenInitialize(UIBaseScreen baseScreen)
        {
            freeRewardChest = freeRewardChestService.Reference.FreeRewardChest;
            claimRewardButton.onClick.AddListener(OnClaimRewardButtonClicked);

            rewardBoxVisual = RewardBoxVisual.CreateInstance(rewardBoxPrefab, rewardChestTransform);
            GachaItemConfig gachaItemConfig = configService.Reference.Config.GachaItemsConfig.GetGachaConfig(GachaItemType.FreeChestReward);
            rewardBoxVisual.SetVisual(gachaItemConfig.GachaVisual); 
        }
        #endregion

        /// <summary>
        /// Chest readiness at the last check, so the visual opens once when the countdown ends
        /// rather than on every tick.
        /// </summary>
        private bool wasReady;
        private void OnEnable()
        {
            // freeRewardChest is set only in OnScreenInitialize, so enabling this object before
            // screen initialization throws here.
            if (freeRewardChest == null)
            {
                throw new System.Exception("Main menu was enabled at start-up, please disable"); 
            }
            wasReady = freeRewardChest.IsReady();
            if (wasReady)
            {
                rewardBoxVisual.OpenInstantly();
            }
            else
            {
                rewardBoxVisual.CloseInstantly();
            }

            buttonAnimator.Play(wasReady);

            wasReady = freeRewardChest.IsReady();
            // Stopped in OnDisable, so the display refreshes only while this component is enabled.
            updateTextAndButtonRoutine = Routine.Start(UpdateTextAndButtonRoutine(), this);
        }

        private IEnumerator UpdateTextAndButtonRoutine()
        {
            while (true)
            {
                UpdateTextAndButton();
                // One refresh per second keeps the seconds field of the countdown current.
                yield return new WaitForSeconds(1f);
            }
        }

        private void OnDisable()
        {
            updateTextAndButtonRoutine.Stop();
        }

        private void UpdateTextAndButton()
        {
            System.TimeSpan timeRemaining = freeRewardChest.GetTimeRemaining();
            if (freeRewardChest.IsReady())
            {
                // Only the change from not ready to ready opens the box, so the open state is not
                // reapplied every second.
                if (!wasReady)
                {
                    wasReady = true;
                    rewardBoxVisual.OpenInstantly(); 
                }

                claimRewardButton.SetInteractableIncludingChildren(true);
                timeDisplay.text = string.Format(localizationService.Reference.GetString("FreeRewardChestAvailable"));
            }
            else
            {
                claimRewardButton.SetInteractableIncludingChildren(false);
                // Only the Hours, Minutes and Seconds fields are passed, so a remaining time of 1
                // day 2 h 3 min 4 s formats with 2, 3 and 4.
                timeDisplay.text = string.Format(localizationService.Reference.GetString("FreeRewardChestCountDown"), timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
            }
            timer.SetActive(!freeRewardChest.IsReady()); 
        }

        private void OnClaimRewardButtonClicked()
        {
            System.Collections.Generic.List<GachaItemType> gachaItems = new System.Collections.Generic.List<GachaItemType>();
            
            gameAnalytics.Reference.RecordUIEvent("homeOpenFreeChest", "click", "button");

            // The chest visual is hidden so only the gacha screen's own chest shows during the
            // reveal.
            rewardBoxVisual.gameObject.SetActive(false);

            // The three amounts are written into the gacha configs only for display; the chest is
            // claimed later, in GachaScreenClosed.
            configService.Reference.Config.GachaItemsConfig.GetGachaConfig(GachaItemType.FreeChestReward).ForceQuantityTo(freeRewardChest.RandomCoinsReward);
            configService.Reference.Config.GachaItemsConfig.GetGachaConfig(GachaItemType.FreeChestRewardHighscoreBonus).ForceQuantityTo(freeRewardChest.GetCurrentCoinRewardBasedOnHighscore());
            configService.Reference.Config.GachaItemsConfig.GetGachaConfig(GachaItemType.FreeChestRewardWarpCapsules).ForceQuantityTo(freeRewardChest.GetWarpCapsulesReward());

            gachaItems.Add(GachaItemType.FreeChestReward);
            gachaItems.Add(GachaItemType.FreeChestRewardHighscoreBonus);
            gachaItems.Add(GachaItemType.FreeChestRewardWarpCapsules);

            GachaScreen.Show(gachaItems, GachaScreenClosed);
        }

        private void GachaScreenClosed()
        {
            // Claim and Reset wait until the reveal is dismissed, and the display is refreshed at
            // once instead of waiting up to a second for the routine.
            freeRewardChest.Claim();
            freeRewardChest.Reset();
            UpdateTextAndButton();

            // wasReady is cleared so that the box opens again the next time the chest becomes
            // ready.
            wasReady = false;
            rewardBoxVisual.gameObject.SetActive(true);
            rewardBoxVisual.CloseInstantly(); 
        }

        private void OnDestroy()
        {
            claimRewardButton.onClick.RemoveAllListeners();
        }
    }
}
