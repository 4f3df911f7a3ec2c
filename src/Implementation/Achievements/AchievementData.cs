/*
 * Holds the lifetime and per-run counters behind achievements: kills per enemy type, pickups per
 * pickup type, ability uses per type and per slot, session times, furthest sector, friend and
 * twin-ship counts, and respawn, ad and share counts. The constructor seeds every dictionary key,
 * so the increment methods can use the indexer directly. A key that was not seeded raises
 * KeyNotFoundException. The controller keeps one persisted instance and one fresh instance per
 * run, and calls the same mutators on both.
 */
using System;
using System.Collections.Generic;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Sector;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

namespace Pelsara.Implementation.Achievements
{
    /// <summary>
    /// Marked serializable so the controller can write it to PlayerPrefs as JSON. On load,
    /// versionNumber is compared with CURRENT_VERSION.
    /// </summary>
    [Serializable]
    public class AchievementData
    {
        /// <summary>
        /// Stamped into every new instance. A loaded instance whose versionNumber differs is thrown
        /// away and replaced with a fresh one, so changing this value resets all saved progress.
        /// </summary>
        public const string CURRENT_VERSION = "0.0.0.9";

        [SerializeField]
        private string versionNumber;

        [SerializeField]
        private int gamesPlayed;

        [SerializeField]
        private TimeSpan longestSession;

        [SerializeField]
        private TimeSpan totalTimePlayed;

        [SerializeField]
        private int twinShipCount;

        /// <summary>
        /// The constructor adds a key for every Enum.Type value, and counts only go up, through
        /// EnemyShipDestroyed.
        /// </summary>
        [SerializeField]
        private Dictionary<Enemy.Type, int> killedEnemies = new Dictionary<Enemy.Type, int>();
        
        [SerializeField]
        private Dictionary<PickUpType, int> collectedPickUps = new Dictionary<PickUpType, int>();

        [SerializeField]
        private Dictionary<AbilityType, int> activatedAbilitiesCount = new Dictionary<AbilityType, int>();

        /// <summary>
        /// The only keys are ability slot indices 0 to 3. AbilityUsed with any other slot throws,
        /// because incrementing through the indexer needs an existing key.
        /// </summary>
        [SerializeField]
        private Dictionary<int, int> activatedAbilitiesSlotCount = new Dictionary<int, int>();

        [SerializeField]
        private int maximumSectorReached;

        [SerializeField]
        private int friendsRescued;

        [SerializeField]
        private int friendsScoreBeaten;

        [SerializeField]
        private int respawnRewardedVideoWatched;

        [SerializeField]
        private int paidToRespawn;

        [SerializeField]
        private int videoToRespawnOptionDisplayed;

        [SerializeField]
        private int bonusCoinsRewardVideoOptionDisplayed;

        [SerializeField]
        private int bonusCoinsAdWatched;

        [SerializeField]
        private int nativeScoreShared;

        public AchievementData()
        {
            // Enum.GetValues yields each declared member, so every value starts at zero and a
            // later ++ through the indexer finds its key.
            foreach (Enemy.Type enemyType in Enum.GetValues(typeof(Enemy.Type)))
            {
                killedEnemies.Add(enemyType, 0);
            }

            foreach (PickUpType pickUpType in Enum.GetValues(typeof(PickUpType)))
            {
                collectedPickUps.Add(pickUpType, 0);
            }

            foreach (AbilityType abilityType in Enum.GetValues(typeof(AbilityType)))
            {
                activatedAbilitiesCount.Add(abilityType, 0);
            }

            activatedAbilitiesSlotCount.Add(0,0);
            activatedAbilitiesSlotCount.Add(1,0);
            activatedAbilitiesSlotCount.Add(2,0);
            activatedAbilitiesSlotCount.Add(3,0);

            // These are set explicitly to their defaults. The respawn, ad and share counters are
            // left at the field default of zero.
            longestSession = default(TimeSpan);
            totalTimePlayed = default(TimeSpan);
            gamesPlayed = 0;
            twinShipCount = 0;
            maximumSectorReached = 0;
            friendsRescued = 0;
            friendsScoreBeaten = 0;
            versionNumber = CURRENT_VERSION;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so any caller that writes to it changes the
        /// stored counts.
        /// </summary>
        public Dictionary<int, int> ActivatedAbilitiesSlotCount
        {
            get
            {
                return activatedAbilitiesSlotCount;
            }
        }
        
        public int GamesPlayed
        {
            get { return gamesPlayed; }
        }

        public TimeSpan LongestSession
        {
            get { return longestSession; }
        }

        public TimeSpan TotalTimePlayed
        {
            get { return totalTimePlayed; }
        }

        public int TwinShipCount
        {
            get { return twinShipCount; }
        }

        public int FriendsScoreBeaten
        {
            get { return friendsScoreBeaten; }
        }

        public int FriendsRescued
        {
            get { return friendsRescued; }
        }

        public int MaximumSectorReached
        {
            get { return maximumSectorReached; }
        }

        public string VersionNumber
        {
            get { return versionNumber; }
        }

        public int RespawnRewardedVideoWatched
        {
            get
            {
                return respawnRewardedVideoWatched;
            }
        }

        public int PaidToRespawn
        {
            get
            {
                return paidToRespawn;
            }
        }

        public int VideoToRespawnOptionDisplayed
        {
            get
            {
                return videoToRespawnOptionDisplayed;
            }
        }

        public int BonusCoinsRewardVideoOptionDisplayed
        {
            get { return bonusCoinsRewardVideoOptionDisplayed; }
        }

        public int BonusCoinsAdWatched
        {
            get { return bonusCoinsAdWatched; }
        }

        public int NativeScoreShared
        {
            get
            {
                return nativeScoreShared;
            }
        }
        
        public void EnemyShipDestroyed(Enemy.Type enemyType)
        {
            killedEnemies[enemyType]++;
        }

        /// <summary>
        /// Adds one session's duration to the total and keeps the largest single session. For
        /// example, sessions of 5 and then 3 minutes give a total of 8 and a longest of 5.
        /// </summary>
        public void SetGameplayTime(TimeSpan elapsed)
        {
            totalTimePlayed += elapsed;
            if (elapsed > longestSession)
            {
                longestSession = elapsed;    
            }
        }

        public void PickUpCollected(PickUpType type)
        {
            collectedPickUps[type]++;
        }

        public void NewGameplayStarted()
        {
            gamesPlayed++;
        }

        public int AmountOfKilledEnemiesOfType(Enemy.Type targetEnemyType)
        {
            return killedEnemies[targetEnemyType];
        }

        /// <summary>
        /// Sums the counts of all given types. With no arguments it returns 0. A repeated type is
        /// counted once per occurrence, so (Coins, Coins) doubles the coin count.
        /// </summary>
        public int AmountOfCollectedPickUpsOfType(params PickUpType[] pickUpType)
        {
            int amount = 0;
            for (int i = 0; i < pickUpType.Length; i++)
            {
                amount += collectedPickUps[pickUpType[i]];
            }

            return amount;
        }

        /// <summary>
        /// Keeps a running maximum, so reaching a lower stage again never lowers
        /// maximumSectorReached.
        /// </summary>
        public void StageChanged(int newStage)
        {
            if (newStage > maximumSectorReached)
            {
                maximumSectorReached = newStage;
            }
        }

        public void TwinShipEnabled()
        {
            twinShipCount++;
        }

        public void RescuedAFriend()
        {
            friendsRescued++;
        }

        public void FriendScoreBeaten()
        {
            friendsScoreBeaten++;
        }

        /// <summary>
        /// Records one use under both the ability type and the slot, so the two dictionaries grow
        /// in step. The slot must be one of the seeded indices.
        /// </summary>
        public void AbilityUsed(int abilitySlot, AbilityType abilityType)
        {
            activatedAbilitiesCount[abilityType]++;
            activatedAbilitiesSlotCount[abilitySlot]++;
        }

        public int AmountOfUsageOfAbility(AbilityType abilityType)
        {
            return activatedAbilitiesCount[abilityType];
        }

        public void OnRespawnAdWatched()
        {
            respawnRewardedVideoWatched++;
        }

        public void OnPaidToRespawn()
        {
            paidToRespawn++;
        }

        public void OnVideoToRespawnOptionDisplayed()
        {
            videoToRespawnOptionDisplayed++;
        }

        public void OnBonusCoinsRewardVideoDisplayed()
        {
            bonusCoinsRewardVideoOptionDisplayed++;
        }

        public void OnBonusCoinsAdWatched()
        {
            bonusCoinsAdWatched++;
        }

        public void OnNativeScoreShared()
        {
            nativeScoreShared++;
        }
    }
}
