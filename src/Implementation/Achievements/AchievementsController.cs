/*
 * Listens to gameplay, state-machine and friends events, counts them in AchievementData, and
 * reports progress toward achievement targets to the platform achievement service. Awake
 * subscribes to the long-lived events. When the intro-complete transition starts, a run begins:
 * the games counter rises, a stopwatch starts, per-run handlers for kills, formation changes and
 * abilities are added, and a fresh per-run AchievementData is created. Each event updates both the
 * lifetime data and the per-run data, then rechecks the matching achievements; at game end the
 * tracked types are pushed regardless of completion. The lifetime data is loaded lazily from
 * PlayerPrefs and saved as JSON on pause, quit and destroy.
 */
using System;
using System.Diagnostics;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.External;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Friends;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Sector;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using Pelsara.Implementation.GameActivities;
using Pelsara.Implementation.Social;
using UnityEngine;

namespace Pelsara.Implementation.Achievements
{
    public class AchievementsController:MonoBehaviour
    {
        private const string ACHIEVEMENTS_PLAYER_PREF_KEY = "ACHIEVEMENTS_PLAYER_PREF_KEY";
        
        /// <summary>
        /// Supplies the achievement entries. Each entry has a type, a target Amount, an optional
        /// enemy or pickup type, and a platform ID.
        /// </summary>
        [SerializeField]
        private AchievementsBalance achievementsBalance;

        [SerializeField] 
        private FriendsInteractionController friendsInteractionController;
        
        public AchievementsBalance AchievementsBalance
        {
            get
            {
                return achievementsBalance;
            }
        }

        private AchievementData _data;
        
        /// <summary>
        /// Loads on first access, so the first handler that touches this property triggers the
        /// PlayerPrefs read. Load never leaves _data null, so later reads skip it.
        /// </summary>
        public AchievementData AchievementData
        {
            get
            {
                if (_data == null)
                {
                    Load();
                }
                return _data;
            } 
        }

        /// <summary>
        /// Replaced with a new instance at each intro-complete transition, so it holds only the
        /// current run's counts. It stays null until the first such transition.
        /// </summary>
        private AchievementData currentRunAchievementData;
        public AchievementData CurrentRunAchievementData
        {
            get
            {
                return currentRunAchievementData;
            }
        }
        
        private ServiceReference<IFacebookService> facebookService = new ServiceReference<IFacebookService>();
        private ServiceReference<GameActivitiesProvider> gameActivitiesProviderService= new ServiceReference<GameActivitiesProvider>();
        private ServiceReference<GameplayController> gameplayControllerService = new ServiceReference<GameplayController>();
        private ServiceReference<GameStateMachine> gameStateMachineService = new ServiceReference<GameStateMachine>();
        
        /// <summary>
        /// Created and started when each run begins and stopped in OnGameplayOver. Its elapsed time
        /// is added to both data sets.
        /// </summary>
        private Stopwatch gameplayStopwatch;

        #region initialization
        
        /// <summary>
        /// Subscribes only to events that outlive a single run; OnDestroy removes these handlers.
        /// Run-scoped handlers are added later, in OnStartIntroCompletePlayTransition.
        /// </summary>
        private void Awake()
        {
            gameStateMachineService.Reference.GetTransition<EndGameTransition>().OnStartTransitionEvent += OnGameplayOver;
            gameplayControllerService.Reference.Player.CollectedPickupEvent += OnCollectedPickup;
            friendsInteractionController.OnFriendScoreBeatenEvent += OnFriendScoreBeatenEvent;
            gameplayControllerService.Reference.SectorController.OnSectorChangedEvent += OnSectorChanged;
            gameplayControllerService.Reference.PlayStateMachine.GetTransition<IntroCompletePlayTransition>().OnStartTransitionEvent += OnStartIntroCompletePlayTransition;
        }

        /// <summary>
        /// Starts a run: counts the game, starts timing, and adds the run-scoped handlers that
        /// OnGameplayOver removes. Kills, formation changes and abilities are therefore counted
        /// only between these two transitions.
        /// </summary>
        private void OnStartIntroCompletePlayTransition()
        {
            AchievementData.NewGameplayStarted();
            gameplayStopwatch = new Stopwatch();
            gameplayStopwatch.Start();
            gameplayControllerService.Reference.EnemyManager.EnemyDestroyedByPlayerEvent += OnEnemyDestroyedByPlayer;
            gameplayControllerService.Reference.Player.OnPlayerShipFormationChangeEvent += OnPlayerShipFormationChange;
            gameplayControllerService.Reference.Player.PlayerAbilityController.OnAbilitiesActivatedEvent += OnAbilitiesActivated;
            // Fresh counters for this run; the previous run's instance is dropped.
            currentRunAchievementData = new AchievementData();
        }

        /// <summary>
        /// Ends a run when the end-game transition starts. It records the played time, removes the
        /// run-scoped handlers, then forces a report of five achievement types so partial progress
        /// below 100 percent still reaches the platform.
        /// </summary>
        private void OnGameplayOver()
        {
            gameplayStopwatch.Stop();
            AchievementData.SetGameplayTime(gameplayStopwatch.Elapsed);
            currentRunAchievementData.SetGameplayTime(gameplayStopwatch.Elapsed);
            gameplayControllerService.Reference.EnemyManager.EnemyDestroyedByPlayerEvent -= OnEnemyDestroyedByPlayer;
            gameplayControllerService.Reference.Player.OnPlayerShipFormationChangeEvent -= OnPlayerShipFormationChange;
            gameplayControllerService.Reference.Player.PlayerAbilityController.OnAbilitiesActivatedEvent -= OnAbilitiesActivated;
            
            UpdateAchievementProgressOfType(AchievementType.BeatFriends, true);
            UpdateAchievementProgressOfType(AchievementType.KillEnemy, true);
            UpdateAchievementProgressOfType(AchievementType.PickUpPickup, true);
            UpdateAchievementProgressOfType(AchievementType.ReachStage, true);
            UpdateAchievementProgressOfType(AchievementType.RescueFriends, true);
        }
        
        /// <summary>
        /// Saves the lifetime data first, then removes the handlers added in Awake and in
        /// OnStartIntroCompletePlayTransition.
        /// </summary>
        private void OnDestroy()
        {
            Save();
            gameStateMachineService.Reference.GetTransition<EndGameTransition>().OnStartTransitionEvent -= OnGameplayOver;
            gameplayControllerService.Reference.Player.CollectedPickupEvent -= OnCollectedPickup;
            friendsInteractionController.OnFriendScoreBeatenEvent -= OnFriendScoreBeatenEvent;
            gameplayControllerService.Reference.PlayStateMachine.GetTransition<IntroCompletePlayTransition>().OnStartTransitionEvent -= OnStartIntroCompletePlayTransition;
            gameplayControllerService.Reference.Player.PlayerAbilityController.OnAbilitiesActivatedEvent -= OnAbilitiesActivated;
            gameplayControllerService.Reference.EnemyManager.EnemyDestroyedByPlayerEvent -= OnEnemyDestroyedByPlayer;
            gameplayControllerService.Reference.Player.OnPlayerShipFormationChangeEvent -= OnPlayerShipFormationChange;
            gameplayControllerService.Reference.SectorController.OnSectorChangedEvent -= OnSectorChanged;
            
        }

        /// <summary>
        /// The sector index is shifted by one before it is stored, so sector 0 is recorded as stage
        /// 1. ReachStage amounts are compared against this shifted value.
        /// </summary>
        private void OnSectorChanged(int sector)
        {
            sector += 1;
            
            AchievementData.StageChanged(sector);
            currentRunAchievementData.StageChanged(sector);
            UpdateAchievementProgressOfType(AchievementType.ReachStage);
        }

        /// <summary>
        /// One activation can carry several abilities. Each is counted against the same slot, so a
        /// slot count can rise by more than one per event.
        /// </summary>
        private void OnAbilitiesActivated(int abilitySlot, System.Collections.Generic.List<BaseAbility> abilities)
        {
            for (int i = 0; i < abilities.Count; i++)
            {
                var ability = abilities[i];
                AchievementData.AbilityUsed(abilitySlot, ability.AbilityType);
                currentRunAchievementData.AbilityUsed(abilitySlot, ability.AbilityType);
            }
        }

        private void OnFriendScoreBeatenEvent(FacebookUser beatenUserData)
        {
            AchievementData.FriendScoreBeaten();
            currentRunAchievementData.FriendScoreBeaten();
            UpdateAchievementProgressOfType(AchievementType.BeatFriends);
        }

        private void OnCollectedPickup(PickUp pickup)
        {
            AchievementData.PickUpCollected(pickup.Type);
            currentRunAchievementData.PickUpCollected(pickup.Type);
            UpdateAchievementProgressOfType(AchievementType.PickUpPickup);
        }

        /// <summary>
        /// Only a formation with more than one ship counts as a twin ship. A rescued friend is also
        /// counted, but only when the Facebook service reports a login. RescueFriends progress is
        /// rechecked in both cases.
        /// </summary>
        private void OnPlayerShipFormationChange(System.Collections.Generic.List<PlayerShip> playerShips)
        {
            if (playerShips.Count > 1)
            {
                AchievementData.TwinShipEnabled();
                currentRunAchievementData.TwinShipEnabled();
                if (facebookService.Reference.IsLoggedIn())
                {
                    AchievementData.RescuedAFriend();
                    currentRunAchievementData.RescuedAFriend();
                }
                
                UpdateAchievementProgressOfType(AchievementType.RescueFriends);
            }
        }

        private void OnEnemyDestroyedByPlayer(EnemyShip enemyShip)
        {
            AchievementData.EnemyShipDestroyed(enemyShip.Type);
            currentRunAchievementData.EnemyShipDestroyed(enemyShip.Type);
            UpdateAchievementProgressOfType(AchievementType.KillEnemy);
        }

        #endregion

        #region public_interface

        public void WatchedAdToRespawn()
        {
            AchievementData.OnRespawnAdWatched();
            currentRunAchievementData.OnRespawnAdWatched();
        }

        public void PaidToRespawn()
        {
            AchievementData.OnPaidToRespawn();
            currentRunAchievementData.OnPaidToRespawn();
        }

        public void VideoToRespawnOptionDisplayed()
        {
            AchievementData.OnVideoToRespawnOptionDisplayed();
            currentRunAchievementData.OnVideoToRespawnOptionDisplayed();
        }

        public void OnBonusCoinsRewardVideoDisplayed()
        {
            AchievementData.OnBonusCoinsRewardVideoDisplayed();
            currentRunAchievementData.OnBonusCoinsRewardVideoDisplayed();
        }

        public void OnBonusCoinsAdWatched()
        {
            AchievementData.OnBonusCoinsAdWatched();
            currentRunAchievementData.OnBonusCoinsAdWatched();
        }

        public void OnNativeScoreShared()
        {
            AchievementData.OnNativeScoreShared();
            currentRunAchievementData.OnNativeScoreShared();
        }

        #endregion
        
        #region achievements

        /// <summary>
        /// Walks the whole balance array and checks only entries of the requested type. A type with
        /// no entries, or one the switch does not handle, reports nothing.
        /// </summary>
        private void UpdateAchievementProgressOfType(AchievementType targetType, bool forcePushToServer = false)
        {
            for (int i = 0; i < achievementsBalance.dataArray.Length; i++)
            {
                var achievement = achievementsBalance.dataArray[i];
                
                if (achievement.ACHIEVEMENTTYPE != targetType)
                {
                    continue;
                }
                
                switch (targetType)
                {
                    case AchievementType.KillEnemy:
                        CheckKillEnemiesAchievement(achievement, forcePushToServer);
                        break;
                    case AchievementType.PickUpPickup:
                        CheckPickupAchievement(achievement, forcePushToServer);
                        break;
                    case AchievementType.ReachStage:
                        CheckReachStageAchievement(achievement, forcePushToServer);
                        break;
                    case AchievementType.BeatFriends:
                        CheckFriendsBeatenAchievement(achievement, forcePushToServer);
                        break;
                    case AchievementType.RescueFriends:
                        CheckRescuedFriendsAchievement(achievement, forcePushToServer);
                        break;
                }
            }
        }

        /// <summary>
        /// Turns a 0..1 ratio into a whole percent. For example, 7 kills against a target of 20
        /// gives 0.35, which becomes 35. Progress beyond the target goes past 100: 30 of 20 gives
        /// 150, which is passed on as is. Without forcePushToServer, only values of 100 or more are
        /// sent, so ordinary events report an achievement only once it is complete.
        /// </summary>
        private void ReportAchievementProgress(AchievementsBalanceData achievement, bool forcePushToServer, float progress)
        {
            progress = Mathf.RoundToInt(progress * 100);
            if (forcePushToServer || progress >= 100)
            {
                // The callback only logs failures. Nothing is retried, and the local counters are
                // unaffected.
                gameActivitiesProviderService.Reference.ReportAchievementProgress(achievement.GetPlatformID(), progress, (bool success) =>
                {
                    if (!success)
                    {
                        UnityEngine.Debug.LogError("Achievement Submission FAIL: "+achievement.ToString());
                    }
                });
            }
        }

        /// <summary>
        /// The cast to float before dividing avoids integer division, so 3 of 4 gives 0.75 rather
        /// than 0.
        /// </summary>
        private void CheckFriendsBeatenAchievement(AchievementsBalanceData achievement, bool forcePushToServer)
        {
            var progress = (float) AchievementData.FriendsScoreBeaten / achievement.Amount;
            ReportAchievementProgress(achievement, forcePushToServer, progress);
        }

        private void CheckRescuedFriendsAchievement(AchievementsBalanceData achievement, bool forcePushToServer)
        {
            var progress = (float) AchievementData.FriendsRescued /achievement.Amount;
            ReportAchievementProgress(achievement, forcePushToServer, progress);
        }

        private void CheckReachStageAchievement(AchievementsBalanceData achievement, bool forcePushToServer)
        {
            var progress = (float) AchievementData.MaximumSectorReached /achievement.Amount;
            ReportAchievementProgress(achievement, forcePushToServer, progress);
        }

        private void CheckKillEnemiesAchievement(AchievementsBalanceData achievement, bool forcePushToServer)
        {
            int enemiesAmount = AchievementData.AmountOfKilledEnemiesOfType(achievement.ENEMYTYPE);
            var progress = (float) enemiesAmount / achievement.Amount;
            ReportAchievementProgress(achievement, forcePushToServer, progress);
        }

        /// <summary>
        /// A Coins achievement also counts HyperSpaceCoins pickups, so both coin kinds add toward
        /// it. Every other pickup type counts only itself.
        /// </summary>
        private void CheckPickupAchievement(AchievementsBalanceData achievement, bool forcePushToServer)
        {
            var pickUpTypes = new[] {achievement.PICKUPTYPE};
            
            if (achievement.PICKUPTYPE == PickUpType.Coins)
            {
                pickUpTypes = new[] {PickUpType.Coins, PickUpType.HyperSpaceCoins};
            }

            int value = 0;
            for (int i = 0; i < pickUpTypes.Length; i++)
            {
                value += AchievementData.AmountOfCollectedPickUpsOfType(pickUpTypes[i]);
            }

            var progress = (float) value /achievement.Amount;
            ReportAchievementProgress(achievement, forcePushToServer, progress);
        }

        #endregion

        #region serialization

        /// <summary>
        /// Uses the saved JSON when the key exists, otherwise creates a new instance. A result that
        /// is null or stamped with another version is replaced with a new one, so progress stored
        /// under another version is dropped.
        /// </summary>
        void Load()
        {
            if (PlayerPrefs.HasKey(ACHIEVEMENTS_PLAYER_PREF_KEY))
            {
                _data = LoadFromPlayerPref();
            }
            else
            {
                _data = CreateNewData();
            }
            
            if (_data == null || _data.VersionNumber != AchievementData.CURRENT_VERSION)
            {
                UnityEngine.Debug.LogFormat("PlayerSaveData version changed from {0}, resetting PlayerSaveData",
                    AchievementData.CURRENT_VERSION);
                _data = CreateNewData();
            }
        }

        /// <summary>
        /// Any parse failure, whether FromJson returns false or throws, yields fresh data instead
        /// of an exception.
        /// </summary>
        AchievementData LoadFromPlayerPref()
        {
            AchievementData newData = null;
            string jsonString = PlayerPrefs.GetString(ACHIEVEMENTS_PLAYER_PREF_KEY);

            try
            {
                if (!JsonWrapper.FromJson<AchievementData>(jsonString, out newData))
                {
                    newData = CreateNewData();
                }
            }
            catch
            {
                newData = CreateNewData();
            }
            
            return newData;
        }

        AchievementData CreateNewData()
        {
            return new AchievementData();
        }

        /// <summary>
        /// Writes only the lifetime data; the per-run data is never stored. Reading the
        /// AchievementData property here loads or creates the data first if nothing was loaded.
        /// </summary>
        public void Save()
        {
            string json = JsonWrapper.ToJson(AchievementData, true);
            PlayerPrefs.SetString(ACHIEVEMENTS_PLAYER_PREF_KEY, json);
        }
        #endregion
        /// <summary>
        /// Saves only when the app is paused; resuming (pause false) does nothing.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
                Save();
        }

        void OnApplicationQuit()
        {
            Save();
        }
    }
}
