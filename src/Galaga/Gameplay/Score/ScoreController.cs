/*
 * Holds the current run's score and turns enemy kills, group bonuses and wave bonuses into score
 * changes, announcing each change through events. In Awake it builds an enemy-type by tier score
 * table from the EnemyBalance asset. In Start it hooks game start, which resets milestones and
 * sets the score to zero, and creates the milestone generator that listens to OnScoreChangedEvent.
 * GotHighscore compares the run's score with the best stored in player save data, saves a new
 * best, and sends scores to the game activities service and Facebook.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Implementation.GameActivities;
using Pelsara.Implementation.Social;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Score
{
    public class ScoreController : MonoBehaviour
    {
        public event ScoreChangedDelegate OnScoreChangedEvent;
        public event ScoreAddedDelegate OnShipScoreAddedEvent;
        public event ScoreAddedDelegate OnGroupScoreAddedEvent;
        public event WaveScoreDelegate OnWaveScoreAddedEvent;
        public event ScoreSubmittedDelegate OnScoreSubmittedEvent;
        public event ScoreChangedDelegate OnHighscoreBeatenEvent;
        public event ScoreMilestoneReachedDelegate OnScoreMilestoneReachedEvent;

        [SerializeField]
        private EnemyBalance enemyBalance;

        private int score;
        public int Score { get { return score; } }
        private PlayerSaveData playerSavedData;
        /// <summary>
        /// Maps enemy type to tier to score; filled by ParseScoreData and extended by GetShipScore
        /// when a tier has no entry.
        /// </summary>
        private Dictionary<Ship.Enemy.Enemy.Type, Dictionary<int, int>> enemiesScore = new Dictionary<Ship.Enemy.Enemy.Type, Dictionary<int, int>>();
        private ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();
        private ServiceReference<StageEventBusService> stageService = new ServiceReference<StageEventBusService>();
        private ServiceReference<IPlayerSaveDataService> playerDataService = new ServiceReference<IPlayerSaveDataService>();
        private ServiceReference<IFacebookService> facebookService = new ServiceReference<IFacebookService>();
        private ServiceReference<GameActivitiesProvider> gameActivitiesService = new ServiceReference<GameActivitiesProvider>();
        private ServiceReference<GameplayController> gameplayController = new ServiceReference<GameplayController>();
        private ScoreMilestoneGenerator scoreMilestoneGenerator;

        private void Awake()
        {
            ParseScoreData();
        }

        private void Start()
        {
            // The subscription and the generator are both made here, in Start, so OnGameStart
            // never runs before scoreMilestoneGenerator exists.
            stageService.Reference.OnGameStartEvent += OnGameStart;
            scoreMilestoneGenerator = new ScoreMilestoneGenerator(this, configService.Reference.Config.ScoreMilestoneConfig);
        }

        private void OnDestroy()
        {
            stageService.Reference.OnGameStartEvent -= OnGameStart;
        }

        private void OnGameStart()
        {
            // Reset runs before SetScore(0), so the change to zero is checked against the first
            // milestone; a milestone shown at score 0 or less fires right away.
            scoreMilestoneGenerator.Reset();
            SetScore(0);
        }

        public void SetScore(int score)
        {
            this.score = score;
            DispatchOnScoreChangedEvent(score);
        }

        /// <summary>
        /// Returns the new total, for example 1200 plus 150 gives 1350.
        /// </summary>
        private int AddScore(int score)
        {
            SetScore(this.score + score);
            return this.score;
        }

        /// <summary>
        /// The per-ship event with its position fires before the total changes and the change event
        /// is raised.
        /// </summary>
        public int AddShipScore(Ship.Enemy.Enemy.Type type, Vector3 position)
        {
            int score = GetShipScore(type);
            DispatchOnShipScoreAddedEvent(score, position);
            return AddScore(score);
        }

        public int AddGroupScore(int score, Vector3 position)
        {
            DispatchOnGroupScoreAddedEvent(score, position);
            return AddScore(score);
        }

        public int AddWaveScore(int score, Vector3 position)
        {
            DispatchOnWaveScoreAddedEvent(score, position);
            return AddScore(score);
        }

        /// <summary>
        /// Looks up a score from the enemy type and the current sector used as tier.
        /// </summary>
        public int GetShipScore(Ship.Enemy.Enemy.Type type)
        {
            int tier = gameplayController.Reference.SectorController.Sector;
            if (!enemiesScore.ContainsKey(type))
            {
                Debug.LogFormat("Can't find any configuration of score for enemy {0}, returning 100 * current tier instead", type);
                // Fallback when the type has no rows at all: sector 2 gives 100 * 3 = 300.
                return 100 * (tier + 1);
            }
            Dictionary<int, int> tierData = enemiesScore[type];
            if (tierData.ContainsKey(tier))
            {
                return tierData[tier];
            }
            else
            {
                // Takes the last key below the tier that the enumeration meets. With tiers 0:100
                // and 2:300 added in that order, sector 3 gives 300 and sector 1 gives 100. At
                // least one configured tier must lie below the current one, or the lookup of -1
                // throws.
                int nearestTier = -1;
                foreach (KeyValuePair<int, int> pair in tierData)
                {
                    if (pair.Key < tier)
                    {
                        nearestTier = pair.Key;
                    }
                }
                // Caches the borrowed score under the current tier, so later calls for it take the
                // direct path above.
                tierData.Add(tier, tierData[nearestTier]);
                return tierData[tier];
            }
        }

        /// <summary>
        /// Every call submits the score to the game activities service, whose callback raises
        /// OnScoreSubmittedEvent, whether or not it is a new best.
        /// </summary>
        public bool GotHighscore()
        {
            playerSavedData = playerDataService.Reference.GetPlayerSaveData();
            FacebookUser playerUserData = playerSavedData.PlayerUserData;

            gameActivitiesService.Reference.SubmitScore(score, DispatchOnScoreSubmittedEvent);

            // Only a strictly higher score counts; an equal score returns false and saves nothing.
            if (playerUserData.Score < score)
            {
                playerUserData.Score = score;
                playerDataService.Reference.Save();
                DispatchOnHighscoreBeatenEvent(score);
                // The Facebook submission needs publish permissions; without them the new best is
                // still saved locally and the event still fires.
                if (facebookService.Reference.HasPublishPermissions())
                {
                    facebookService.Reference.SubmitHighscore(score);
                }
                return true;
            }
            return false;
        }

        private void DispatchOnHighscoreBeatenEvent(int score)
        {
            if (OnHighscoreBeatenEvent != null)
                OnHighscoreBeatenEvent(score);
        }

        /// <summary>
        /// Public so ScoreMilestoneGenerator can raise this event from outside.
        /// </summary>
        public void DispatchOnScoreMilestoneReachedEvent(ScoreMilestoneConfigEntry entry)
        {
            if (OnScoreMilestoneReachedEvent != null)
                OnScoreMilestoneReachedEvent(entry);
        }

        /// <summary>
        /// Reads the stored best from save data, not this run's score.
        /// </summary>
        public long GetPersonalBest()
        {
            playerSavedData = playerDataService.Reference.GetPlayerSaveData();
            FacebookUser playerUserData = playerSavedData.PlayerUserData;
            return playerUserData.Score;
        }

        #region Dispatcher

        private void DispatchOnScoreChangedEvent(int score)
        {
            if (OnScoreChangedEvent != null)
                OnScoreChangedEvent(score);
        }

        private void DispatchOnShipScoreAddedEvent(int score, Vector3 position)
        {
            if (OnShipScoreAddedEvent != null)
                OnShipScoreAddedEvent(score, position);
        }

        private void DispatchOnGroupScoreAddedEvent(int score, Vector3 position)
        {
            if (OnGroupScoreAddedEvent != null)
                OnGroupScoreAddedEvent(score, position);
        }

        private void DispatchOnWaveScoreAddedEvent(int score, Vector3 position)
        {
            if (OnWaveScoreAddedEvent != null)
                OnWaveScoreAddedEvent(score, position);
        }

        private void DispatchOnScoreSubmittedEvent(bool success)
        {
            if (OnScoreSubmittedEvent != null)
                OnScoreSubmittedEvent(success);
        }

        #endregion Dispatcher

        /// <summary>
        /// A repeated type and tier pair makes Dictionary.Add throw an ArgumentException.
        /// </summary>
        private void ParseScoreData()
        {
            for (int i = 0; i < enemyBalance.dataArray.Length; i++)
            {
                var data = enemyBalance.dataArray[i];
                if (!enemiesScore.ContainsKey(data.EnemyType))
                {
                    enemiesScore.Add(data.EnemyType, new Dictionary<int, int>());
                }
                enemiesScore[data.EnemyType].Add(data.Tier, data.Score);
            }
        }

        #region Delegate

        public delegate void ScoreChangedDelegate(int score);
        public delegate void ScoreAddedDelegate(int score, Vector3 position);
        public delegate void WaveScoreDelegate(int score, Vector3 position);
        public delegate void ScoreSubmittedDelegate(bool success);
        public delegate void ScoreMilestoneReachedDelegate(ScoreMilestoneConfigEntry entry);
        #endregion Delegate
    }
}
