/*
 * On application pause, whatever the pause flag says, clears every pending local notification and
 * then, unless the "Notifications" preference is off, schedules fresh ones. It schedules one
 * notification for each ability upgrade still running on the Galaga, Galaxian, Starblade and
 * Xevius ships, then one for the free reward chest if the chest is not yet ready. Running upgrades
 * come from GetRunningUpgrades, which reads each ship's config and asks the ability factory for
 * each listed ability. Scheduling goes through the provider that the base class creates, cast to
 * its Android type.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Utilities;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.FreeRewardChest;
using Pelsara.Galaga.Gameplay.Ship.Player;
using System;
using System.Collections.Generic;

namespace Pelsara.Galaga.Notifications
{
    public class GalagaNotificationController : NotificationController
    {
        /// <summary>
        /// Localization keys for the titles and messages. The upgrade message text is used as a
        /// format string, with the ability's translated name as its first argument.
        /// </summary>
        private const string NOTIFICATION_UPGRADE_READY_KEY = "NotificationUpgradeReady";
        private const string NOTIFICATION_UPGRADE_MESSAGE_KEY = "NotificationUpgradeMessage";
        private const string NOTIFICATION_GACHA_READY_KEY = "NotificationFreeChestReady";
        private const string NOTIFICATION_GACHA_READY_MESSAGE = "NotificationFreeChestMessage";

        /// <summary>
        /// Service locator references. The application services reference is already used in the
        /// constructor, so it must resolve when this object is built.
        /// </summary>
        private ServiceReference<ApplicationServices> applicationServices;
        private ServiceReference<GameDataController> gameDataController;
        private ServiceReference<AbilityUpgradeFactory> abilityUpgradeFactory;
        private ServiceReference<ConfigService> configService;
        private ServiceReference<ILocalizationService> localizationService;
        private ServiceReference<FreeRewardChestService> freeRewardChestService;

        public GalagaNotificationController()
        {
            // The handler ignores the bool, so both pausing and resuming reschedule everything.
            applicationServices.Reference.OnApplicationPauseEvent += OnApplicationPause;
        }

        private void OnApplicationPause(bool value)
        {
            ScheduleNotifications();
        }

        private void ScheduleFreeChestNotification()
        {
            string notificationTitleFreeChest = localizationService.Reference.GetString(NOTIFICATION_GACHA_READY_KEY);
            string notificationMessageFreeChest = localizationService.Reference.GetString(NOTIFICATION_GACHA_READY_MESSAGE);

            var freeChest = freeRewardChestService.Reference.FreeRewardChest;

            // A chest that is already ready gets no notification. Because ScheduleNotifications
            // cleared everything first, no chest notification is left pending in that case.
            if (freeChest.IsReady())
            {
                return;
            }

            ScheduleLocalNotificationWithID(freeChest.GetTimeRemaining(), notificationTitleFreeChest, notificationMessageFreeChest, BaseNotificationProvider.FREE_GACHA_NOTIFICATION_ID);
        }

        private void ScheduleNotifications()
        {
            // Clearing first makes each pause replace the earlier set instead of adding to it.
            CancelAllNotifications();

            // The default is true when the preference has never been stored.
            bool notificationsActive = PlayerPrefsUtility.GetBool("Notifications", true);

            if (!notificationsActive)
            {
                return;
            }

            // Each requested ship type gets a key, even when its list of running upgrades is
            // empty.
            var upgradesRunning = GetRunningUpgrades(PlayerShipType.Galaga, PlayerShipType.Galaxian, PlayerShipType.Starblade, PlayerShipType.Xevius);

            foreach (var shipUpgrades in upgradesRunning)
            {
                foreach (var abilityUpgrade in shipUpgrades.Value)
                {
                    var upgradeName = abilityUpgrade.AbilityConfig.AbilityName;
                    var translatedAbilityName = localizationService.Reference.GetString(upgradeName);

                    // The title and message are looked up again for every upgrade, and the message
                    // is then formatted with that upgrade's name.
                    string notificationTitleAbilityUpgrade = localizationService.Reference.GetString(NOTIFICATION_UPGRADE_READY_KEY);
                    string notificationMessageAbilityUpgrade = localizationService.Reference.GetString(NOTIFICATION_UPGRADE_MESSAGE_KEY);

                    notificationMessageAbilityUpgrade = string.Format(notificationMessageAbilityUpgrade, translatedAbilityName);

                    // The cast drops fractions of a second. For example, 90.7 seconds remaining
                    // gives TimeSpan(0, 0, 90), which is 1 minute 30 seconds.
                    ScheduleLocalNotificationWithID(new TimeSpan(0, 0, (int)abilityUpgrade.GetSecondsRemaining()), notificationTitleAbilityUpgrade, notificationMessageAbilityUpgrade, BaseNotificationProvider.UPGRADE_NOTIFICATION_ID);
                }
            }

            ScheduleFreeChestNotification();
        }

        public void ScheduleLocalNotificationWithID(TimeSpan targetFireDateTime, string targetTitle, string targetMessage, int id)
        {
            // The base constructor creates an AndroidNotificationProvider, and this cast depends
            // on that. Any other provider type would throw InvalidCastException here.
            var notificationProvider = (AndroidNotificationProvider)this.notificationProvider;

            notificationProvider.ScheduleLocalAndroidNotification(targetFireDateTime, targetTitle, targetMessage, id);
        }

        private int GetNotificationID(PlayerShipType targetShipType, AbilityType abilityType)
        {
            // Combines the ship and ability into one number. For example, ship value 2 and ability
            // value 5 give 2 * 10000 + 5 = 20005.
            return (int)targetShipType * 10000 + (int)abilityType;
        }

        /// <summary>
        /// Produces one ID per running upgrade, in dictionary and list order, built with
        /// GetNotificationID.
        /// </summary>
        private List<int> GetRunningUpgradesID(params PlayerShipType[] targetPlayerShipTypes)
        {
            var idList = new List<int>();

            var upgradesRunning = GetRunningUpgrades(targetPlayerShipTypes);

            foreach (var shipUpgrades in upgradesRunning)
            {
                for (int i = 0; i < shipUpgrades.Value.Count; i++)
                {
                    var ability = shipUpgrades.Value[i];

                    idList.Add(GetNotificationID(shipUpgrades.Key, ability.AbilityConfig.GetAbilityType()));
                }
            }

            return idList;
        }

        /// <summary>
        /// Builds a map from each requested ship type to the upgrades in progress for it. A type
        /// passed twice shares one entry.
        /// </summary>
        private Dictionary<PlayerShipType, List<AbilityUpgrade>> GetRunningUpgrades(params PlayerShipType[] targetPlayerShipTypes)
        {
            var runningUpgrades = new Dictionary<PlayerShipType, List<AbilityUpgrade>>();

            foreach (var playerShipType in targetPlayerShipTypes)
            {
                if (!runningUpgrades.ContainsKey(playerShipType))
                {
                    runningUpgrades.Add(playerShipType, new List<AbilityUpgrade>());
                }

                var playerShipConfig = configService.Reference.Config.PlayerShipsConfig.GetPlayerShipConfig(playerShipType);

                for (int i = 0; i < playerShipConfig.AbilityTypes.Length; i++)
                {
                    var abilityType = playerShipConfig.AbilityTypes[i];

                    var abilityUpgrade = abilityUpgradeFactory.Reference.GetAbility(playerShipConfig.PlayerShipType, abilityType);

                    // The Contains check keeps an upgrade object from being listed twice for the
                    // same ship.
                    if (abilityUpgrade.IsUpgrading() && !runningUpgrades[playerShipType].Contains(abilityUpgrade))
                    {
                        runningUpgrades[playerShipType].Add(abilityUpgrade);
                    }

                    // The general upgrade ability is checked once for every listed ability type.
                    // Contains keeps it to a single entry. If a ship lists no ability types, its
                    // general upgrade is never checked.
                    var abilityGeneralUpgradeType = playerShipConfig.GeneralUpgradeAbility;

                    var abilityGeneralUpgrade = abilityUpgradeFactory.Reference.GetAbility(playerShipConfig.PlayerShipType, abilityGeneralUpgradeType);

                    if (abilityGeneralUpgrade.IsUpgrading() && !runningUpgrades[playerShipType].Contains(abilityGeneralUpgrade))
                    {
                        runningUpgrades[playerShipType].Add(abilityGeneralUpgrade);
                    }
                }
            }

            return runningUpgrades;
        }
    }
}
