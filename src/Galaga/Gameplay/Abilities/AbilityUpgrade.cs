/*
 * Wraps one ability's saved upgrade slot together with its configuration and derives level, cost
 * and timing from them. Buy raises the saved level at once and stamps the purchase time. Until the
 * configured upgrade time has passed, the ability still reports the previous level as current.
 * ForceReady clears the stamp so the new level takes effect immediately.
 */
using System;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.PlayerData;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class AbilityUpgrade 
    {
        private SlotUpgradeData slotUpgradeData;
        private AbilityConfig abilityConfig;

        public AbilityUpgrade(AbilityConfig abilityConfig, SlotUpgradeData slotUpgradeData)
        {
            this.abilityConfig = abilityConfig;
            this.slotUpgradeData = slotUpgradeData;
        }

        public AbilityConfig AbilityConfig { get { return abilityConfig; } }

        public int GetMaxLevel()
        {
            return abilityConfig.GetSlotAmount();
        }

        public bool IsMaxedOut()
        {
            var maxLevel = GetMaxLevel();
            var currentlevel = slotUpgradeData.Level;
            
            return currentlevel >= maxLevel;
        }

        public bool IsUpgrading()
        {
            return GetSecondsRemaining() > 0;
        }

        /// <summary>
        /// Example: a level whose UpgradeTimeInMinutes is 2.5 needs 150 seconds, so 40 seconds
        /// after Buy this returns 110. Once the time has passed the result turns negative, which
        /// IsUpgrading reads as finished.
        /// </summary>
        public long GetSecondsRemaining()
        {
            // Level 0 has never been bought, so there is nothing to wait for.
            if (slotUpgradeData.Level == 0)
            {
                return 0;
            }
        
            // BoughtTime holds DateTime.UtcNow ticks; ForceReady sets it to 0, which makes elapsed
            // time huge and the upgrade read as finished.
            var elapsedTime = new TimeSpan(DateTime.UtcNow.Ticks - slotUpgradeData.BoughtTime);

            var slotEntry = GetSlotEntry(slotUpgradeData.Level);
            
            return Mathf.CeilToInt((slotEntry.UpgradeTimeInMinutes * 60))  - (int) elapsedTime.TotalSeconds;
        }

        /// <summary>
        /// While upgrading, the saved Level already holds the purchased level, so one is taken off.
        /// </summary>
        public int GetCurrentLevel()
        {
            if (IsUpgrading())
            {
                return slotUpgradeData.Level - 1;
            }

            return slotUpgradeData.Level;
        }

        private AbilitySlotConfig GetSlotEntry(int slotNumber)
        {
            return abilityConfig.GetSlotConfig(slotNumber);
        }

        public int GetCost()
        {
            return GetSlotEntry(GetNextLevel()).Cost;
        }

        /// <summary>
        /// Clamped to the maximum, so at max level GetCost returns the cost of the last slot again.
        /// </summary>
        private int GetNextLevel()
        {
            return Mathf.Min(GetMaxLevel(), slotUpgradeData.Level + 1);
        }

        /// <summary>
        /// Uses the saved Level, which is the level being upgraded to while an upgrade is running.
        /// </summary>
        public int GetReadyCost()
        {
            var slotEntry = GetSlotEntry(slotUpgradeData.Level);
            return slotEntry.Cost;
        }
        
        public void Buy()
        {
            slotUpgradeData.Notification = true;
            slotUpgradeData.BoughtTime =  DateTime.UtcNow.Ticks;
            slotUpgradeData.Level += 1;
        }

        public void ForceReady()
        {
            slotUpgradeData.Notification = false;
            slotUpgradeData.BoughtTime = 0;
        }

        /// <summary>
        /// A pending notification stays hidden until the upgrade finishes.
        /// </summary>
        public bool HasNotification()
        {
            if (IsUpgrading())
            {
                return false;
            }

            return slotUpgradeData.Notification;
        }

        public void ClearNotification()
        {
            slotUpgradeData.Notification = false;
        }

        public AbilitySlotConfig GetCurrentValue()
        {
            var level = GetCurrentLevel();
            return GetSlotEntry(level);
        }

        public AbilitySlotConfig GetNextValue()
        {
            var level = GetCurrentLevel();
            return GetSlotEntry(level + 1);
        }
        
        public TAbilitySlotConfig GetCurrentValue<TAbilitySlotConfig>()
            where TAbilitySlotConfig : AbilitySlotConfig
        {
            // Returns null when the slot config is not of the requested type.
            return GetCurrentValue() as TAbilitySlotConfig;
        }
    }
}
