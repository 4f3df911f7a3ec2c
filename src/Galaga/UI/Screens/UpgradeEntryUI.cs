using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Localization.UI;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Extensions;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Notifications;
using Pelsara.Implementation.GameAnalytic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    using DeltaDNA;
    /// <summary>
    ///		Represent a single sub ability (lets pretend for now, that one player ship has two upgradeable abilities.)
    /// that can be upgraded in the ui.
    /// </summary>
    public class UpgradeEntryUI 
        :
        MonoBehaviour
    {
        #pragma warning disable 169
        #pragma warning disable 649
        [ SerializeField ] private Text				nextUpgradeContentsText;	// Reference the UI element representing the next contents of the upgrade.
        [ SerializeField ] private Text				upgradeNameText;		// Readable name for this upgrade.
        [ SerializeField ] private TextLocalization upgradeTimeText;		// Time in seconds remaining on the upgrade.
        [ SerializeField ] private TextLocalization nextUpgradeText;		// Next upgrade text - tells what the ship will be upgraded with.
        [ SerializeField ] private Button			upgradeButton;			// The button for upgrading.
        [ SerializeField ] private Button			readyButton;			// The button for upgrading instantly.
        [ SerializeField ] private Text				upgradeButtonCoinText;	// Tells the cost of upgrading using normal means.
        [ SerializeField ] private Text				upgradeButtonText;		// Sets the state for upgrade button inside here.
        [ SerializeField ] private Text				readyButtonCoinText;	// Tells the cost of instant upgrade.
        [ SerializeField ] private Text				readyButtonText;		// Sets the state for ready button inside here.
        [ SerializeField ] private Text				completeNowText;		// Text that tells, current time until upgrade completes.
        [ SerializeField ] private UpgradeProgressDisplayUI progressDisplay;// Shows the progress display blocks
        [ SerializeField ] private Image			abilityIcon;			// Ability Icon to display next time
        #pragma warning restore 169
        #pragma warning restore 649

        // needs a reference to this entry.
        private UpgradesPanelUI parent;
        
        // Abilityupgrade this entry represents.
        private AbilityUpgrade abilityUpgrade;
        
        // Current number of seconds remaining on the upgrade, if one is currently running.
        private long timeRemaining;
        
        /// <summary>
        /// Cost of finishing the running upgrade at once; it is only refreshed on init while
        /// upgrading and after a purchase, so otherwise it keeps its last value, starting at 0.
        /// </summary>
        private int readyCost;
        private ServiceReference<AbilityUpgradeFactory> abilityUpgradeFactory = new ServiceReference<AbilityUpgradeFactory>();
        private ServiceReference<IPlayerSaveDataService>  playerDataService = new ServiceReference<IPlayerSaveDataService>();
        private ServiceReference<ILocalizationService>  localizationService = new ServiceReference<ILocalizationService>();
        private ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();
        private ServiceReference<GameAnalytic> gameAnalyticsService = new ServiceReference<GameAnalytic>();
        private ServiceReference<NotificationController> notificationService = new ServiceReference<NotificationController>();

        // Reference the players data service.
        private PlayerSaveData							playerSaveData;
        
        // The type of player ship.
        private PlayerShipType playerShipType;

        // Abilitytype .
        private AbilityType abilityType;
        

        public void Initialize( PlayerShipType playerShipType, AbilityType abilityType, UpgradesPanelUI parent )
        {
            this.abilityUpgrade = abilityUpgradeFactory.Reference.GetAbility( playerShipType, abilityType );
            
            // The ability's notification is cleared as soon as its entry is built, that is, once
            // the player has seen it.
            this.abilityUpgrade.ClearNotification();
            
            var abilityName = configService.Reference.Config.AbilitiesConfig.GetAbilityConfig( abilityType ).AbilityName;
            
            abilityIcon.sprite = configService.Reference.Config.AbilitiesConfig.GetAbilityConfig( abilityType ).AbilitySprite;
            abilityIcon.SetNativeSize();
            
            // The icon object is hidden when the config has no sprite for this ability.
            abilityIcon.gameObject.SetActive( abilityIcon.sprite != null );
            
            this.upgradeNameText.text = localizationService.Reference.GetString(abilityName);
            
            this.playerShipType = playerShipType;
            
            this.abilityType = abilityType;
            
            this.parent = parent;
            // Listeners are added on each Initialize, so one entry should only be initialized
            // once.
            this.upgradeButton.onClick.AddListener( this.OnUpgradeClick );
            this.readyButton.onClick.AddListener( this.OnReadyClick );

            // Adjust progressdisplay.
            this.progressDisplay.SetBlockAmount( this.abilityUpgrade.GetMaxLevel() );

            // Update the buttons
            this.playerSaveData = playerDataService.Reference.GetPlayerSaveData();
            // readyCost is only read while an upgrade runs; it stays 0 otherwise and is drawn as
            // is.
            if(this.abilityUpgrade.IsUpgrading())
                this.readyCost = this.abilityUpgrade.GetReadyCost();
            UpdateButtons();
        }
        /// <summary>
        ///     Handler called when the upgrade button is pressed.
        /// </summary>
        private void OnUpgradeClick()
        { 
            // The cost is read before Buy, because Buy may change what GetCost returns next.
            var cost = abilityUpgrade.GetCost();
            if( playerSaveData.Coins.HasAmount( cost ) )
            {
                // Registers for notifications at purchase time, presumably so completion can be
                // announced later.
                notificationService.Reference.RegisterForNotification();
                
                // The upgrade is started before coins are taken; both happen only after the
                // balance check.
                this.abilityUpgrade.Buy();

                // Purchase the upgrade.
                playerSaveData.Coins.RemoveAmount( cost );
                // Saved right after the coin change so the spend and the started upgrade are
                // stored together.
                playerDataService.Reference.Save();

                // Calculate the ready cost.
                readyCost = this.abilityUpgrade.GetReadyCost();

                // Update all
                parent.UpdateAllUpgradeEntries();
                // Every entry is refreshed, since starting an upgrade on one ability blocks
                // upgrades on the rest of the ship through CanUpgrade.
                parent.ShowUpgradeEffect();
                this.progressDisplay.ShowReadyEffect();
                // readyCost here is the instant cost right after the start; it is logged, but the
                // event sets instantUpdgradeCost to 0 for normal upgrades.
                TrackUpgradeEvent( this.abilityUpgrade, cost, readyCost, false );
            }
        }

        /// <summary>
        ///     Handled when the player pressed the ready upgrade button
        /// </summary>
        private void OnReadyClick()
        {
            // The check and the charge use the stored readyCost, while the tracked cost is read
            // fresh from the upgrade before ForceReady.
            if( playerSaveData.Coins.HasAmount( readyCost ) )
            {
                // Read before ForceReady, because after that the upgrade is no longer running and
                // its ready cost changes.
                int instantCost = this.abilityUpgrade.GetReadyCost();
                this.abilityUpgrade.ForceReady();

                // Purchase the upgrade.
                playerSaveData.Coins.RemoveAmount( readyCost );
                playerDataService.Reference.Save();

                // Update all
                parent.UpdateAllUpgradeEntries();
                this.progressDisplay.ShowUpgradeEffect();
                // Level is not increased for ready, because after ForceReady the current level
                // already includes the finished step.
                TrackUpgradeEvent( this.abilityUpgrade, 0, instantCost, true );
            }
        }

        private void TrackUpgradeEvent( AbilityUpgrade upgrade, int upgradeCost, int instantUpgradeCost, bool wasUsingReady )
        {
            // For a normal buy the level has not gone up yet, so one is added: starting from level
            // 2 logs step 3.
            int level = upgrade.GetCurrentLevel();
            //If we were not using ready, then we set the current level to the level the upgrade has started from.
            if( false == wasUsingReady )
                level++;


            GameEvent upgradeEvent = new GameEvent("upgradeShip");
            upgradeEvent.AddParam("shipID", this.playerShipType.ToString());
            upgradeEvent.AddParam("abilityID", this.abilityType.ToString());
            upgradeEvent.AddParam("abilityUpgradestep", level);
            // Balances are logged after the coins were removed, so they show the amount left.
            upgradeEvent.AddParam("coinsBalance", this.playerSaveData.Coins.Amount);
            upgradeEvent.AddParam("capsuleBalance", this.playerSaveData.WarpCapsules.Amount); 

            if( wasUsingReady )
            {
                // The parameter names, including their spelling, are what analytics receives, so
                // renaming them splits the data.
                upgradeEvent.AddParam("instantUpdgradeCost", instantUpgradeCost);
                upgradeEvent.AddParam("upgradeCost", 0);
            }
            else
            {
                upgradeEvent.AddParam("instantUpdgradeCost", 0);
                upgradeEvent.AddParam("upgradeCost", upgradeCost);
            }
            
            gameAnalyticsService.Reference.RecordEvent( upgradeEvent );
        }

        private void UpdateButtons()
        {
            int cost = abilityUpgrade.GetCost();
            this.upgradeButtonCoinText.text = cost.ToString();
            this.readyButtonCoinText.text = this.readyCost.ToString();

            // Toggle activity state.
            this.upgradeButton.SetInteractableIncludingChildren( CanUpgrade() );
            this.readyButton.SetInteractableIncludingChildren( CanCompleteUpgrade() );
        }

        private bool CanCompleteUpgrade()
        {
            // Only the coins are checked, not whether an upgrade is running; the ready button is
            // only visible while one runs.
            if (!playerSaveData.Coins.HasAmount(readyCost))
                return false;
            return true;
        }

        private bool CanUpgrade()
        {
            var cost = abilityUpgrade.GetCost();

            if (!playerSaveData.Coins.HasAmount(cost))
                return false;

            if (abilityUpgradeFactory.Reference.IsPerformingAnyUpgradeOnShip(playerShipType))
                return false;

            return true;
        }

        public void UpdateProgress()
        {
            // Fills blocks up to the current level; while upgrading, the projected progress shows
            // one level more.
            progressDisplay.SetProgress(abilityUpgrade.GetCurrentLevel());

            // reset all visual representation elements depending on whats upgrading, and what the state of the upgrade is.
            completeNowText.gameObject.SetActive(abilityUpgrade.IsUpgrading());

            if (abilityUpgrade.IsUpgrading())
            {
                nextUpgradeContentsText.gameObject.SetActive(false);
                upgradeTimeText.gameObject.SetActive(true);
                upgradeButton.gameObject.SetActive(false);
                readyButton.gameObject.SetActive(true);
                progressDisplay.SetProjectedProgress(abilityUpgrade.GetCurrentLevel() + 1);
                // The time text reads the seconds left each time it updates, so the countdown
                // stays current without this being called again.
                upgradeTimeText.SetParametersHandler(UpgradeTimeTextParameterHandler);
            }
            else
            {
                upgradeTimeText.gameObject.SetActive(false);
                // Once maxed, neither the next content nor the upgrade button is shown, and no
                // next value is asked for.
                nextUpgradeContentsText.gameObject.SetActive(abilityUpgrade.IsMaxedOut() == false);
                upgradeButton.gameObject.SetActive(abilityUpgrade.IsMaxedOut() == false);
                readyButton.gameObject.SetActive(false);
                // Set projected progress next time around
                if (!abilityUpgrade.IsMaxedOut())
                    nextUpgradeText.SetParametersHandler(NextUpgradeParameter);
            }

            this.UpdateButtons();
        }

        private string[] NextUpgradeParameter()
        {
            // The localization key is the upgrade text in upper case, so the keys must be stored
            // in upper case.
            string upgradeText = this.localizationService.Reference.GetString(this.abilityUpgrade.GetNextValue().UpgradeText.ToUpper());
            return new string[] { upgradeText };
        }

        public void UpdateBlink( bool blink )
        {
            this.progressDisplay.Blink( blink );
        }

        /// <summary>
        ///     Parameter handler for the time text time, which will update the current time dynamically
        /// </summary>
        /// <returns></returns>
        private string[] UpgradeTimeTextParameterHandler()
        {
            // The seconds are cast to int, and the hh format wraps at a day: 90061 seconds shows
            // as 01:01:01.
            var ts = new TimeSpan( 0, 0, ( int ) abilityUpgrade.GetSecondsRemaining() );
            return new string[] { string.Format(  "{0:hh\\:mm\\:ss}", ts ) };
        }

        public static UpgradeEntryUI Clone( UpgradeEntryUI clonefrom )
        {
            // This is done, so that the original gets cloned, and scaled
            // properly according to the parent layout.
            var newinstance = GameObject.Instantiate( clonefrom.gameObject );
            // Passing false for worldPositionStays keeps local values, so the layout scales the
            // copy like the template; the clone still needs Initialize.
            newinstance.transform.SetParent( clonefrom.transform.parent, false );

            // Return the newly created entry.
            return newinstance.GetComponent<UpgradeEntryUI>();
        }
    }        
}
