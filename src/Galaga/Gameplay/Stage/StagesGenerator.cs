/*
 * Builds every stage config once from three balance tables, then deals stages from a shuffled pool
 * for the current tier. At Start, each stage row becomes a StageConfig whose comma-separated wave
 * keys are resolved in the waves table. Each wave's event keys are resolved in the wave-event
 * table, producing time events with spawn interval, rotation, start position and enemy list.
 * GetNextStage and GetRandomStage draw from the pool and refill it when it is empty, and
 * GetNextStage forces a grid stage after enough clear stages in a row. A sector change resets the
 * tier, the clear-stage counter and the pool.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Extensions;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Sector;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Stage
{
    public class StagesGenerator : MonoBehaviour
    {
        /// <summary>
        /// When set, the pool holds only stages whose Balance.Name equals this value after Clean,
        /// ignoring tier exclusions and stage type.
        /// </summary>
        [SerializeField]
        private string debugStage;

        [SerializeField]
        private StagesBalance stagesBalance;

        [SerializeField]
        private WavesBalance wavesBalance;

        [SerializeField]
        private WaveEventBalance waveEventsBalance;

        /// <summary>
        /// Every parsed stage in table order, filled in Start; the pool is rebuilt from it, so it
        /// must exist before the first stage is requested.
        /// </summary>
        private Data.StageConfig[] allStages;
        /// <summary>
        /// Stages not yet dealt in the current tier; chosen stages are removed, and the pool is
        /// refilled only once it is empty.
        /// </summary>
        List<Data.StageConfig> possibleStages = new List<Data.StageConfig>();

        ServiceReference<GameplayController> gameplayController;

        private int currentTier;
        /// <summary>
        /// Clear stages dealt since the last grid stage or sector change.
        /// </summary>
        private int nonGridStagesCount = 0;

        private void Awake()
        {
            gameplayController.Reference.SectorController.OnSectorChangedEvent += OnSectorChanged;
        }

        private void Start()
        {
            ParseStagesData();
        }

        private void OnDestroy()
        {
            gameplayController.Reference.SectorController.OnSectorChangedEvent -= OnSectorChanged;
        }

        private void OnSectorChanged(int sector)
        {
            currentTier = sector;
            // Emptying the pool forces the next request to rebuild it for the new tier, dropping
            // stages left over from the old one.
            nonGridStagesCount = 0;
            possibleStages.Clear();
        }

        /// <summary>
        /// Refills the pool with every clear and grid stage not excluded from the current tier, then
        /// shuffles it, so picking the first match gives a random stage of that type. Boss stages
        /// are never dealt from it, and would keep it from emptying.
        /// </summary>
        private void GeneratePossibleStagesForCurrentTier()
        {
            possibleStages.Clear();
            if (string.IsNullOrEmpty(debugStage))
            {

                for (int i = 0; i < allStages.Length; i++)
                {
                    Data.StageConfig stage = allStages[i];
                    if (stage.Excluded.Contains(currentTier) || stage.Balance.TYPE == Stage.Type.Boss) { continue; }
                    possibleStages.Add(stage);
                }
            }
            else
            {
                debugStage = debugStage.Clean();
                Debug.LogFormat("DEBUG MODE ENABLE, TESTING ONLY STAGE {0}", debugStage);
                for (int i = 0; i < allStages.Length; i++)
                {
                    Data.StageConfig stage = allStages[i];
                    if (stage.Balance.Name.Equals(debugStage))
                    {
                        possibleStages.Add(stage);
                    }
                }

            }
            possibleStages.Shuffle();
        }

        public Data.StageConfig GetNextStage()
        {
            if (possibleStages.Count == 0)
            {
                GeneratePossibleStagesForCurrentTier();
            }

            Data.StageConfig currentStageConfig = null;

            // Number of clear stages in a row after which a grid stage is forced, read from the
            // sector controller on each call.
            int oneGridStageEach = gameplayController.Reference.SectorController.GetOneGridStageEach();

            // Example with oneGridStageEach of 2: two clear stages raise the counter to 2, so the
            // third call looks for a grid stage, and finding one resets the counter to 0. With a
            // value of 0, every call takes this branch.
            if (nonGridStagesCount >= oneGridStageEach)
            {
                bool foundGridStage = false;
                for (int i = 0; i < possibleStages.Count; i++)
                {
                    Data.StageConfig config = possibleStages[i];
                    if (config.Balance.TYPE == Stage.Type.Grid)
                    {
                        currentStageConfig = config;
                        foundGridStage = true;
                        break;
                    }
                }

                // With no grid stage left in the pool, a clear stage is dealt instead, which
                // raises the counter again, so the next call tries for a grid stage once more.
                if (!foundGridStage)
                {
                    currentStageConfig = GetRandomStage(Stage.Type.Clear);
                }

            }
            else
            {
                // Below the limit either type may be drawn, and drawing a grid stage here also
                // resets the counter.
                currentStageConfig = GetRandomStage(Stage.Type.Clear, Stage.Type.Grid);
            }

            // The grid branch picks without removing, so this call takes its pick out of the pool;
            // for a stage GetRandomStage already removed, it finds nothing and changes nothing.
            possibleStages.Remove(currentStageConfig);

            if (currentStageConfig.Balance.TYPE == Stage.Type.Clear)
            {
                nonGridStagesCount++;
            }
            else
            {
                nonGridStagesCount = 0;
            }

            return currentStageConfig;
        }

        /// <summary>
        /// Returns the first pool entry whose type is in types and removes it from the pool;
        /// because the pool is shuffled, this is a random pick. Returns null when no entry matches,
        /// leaving the pool unchanged.
        /// </summary>
        public Data.StageConfig GetRandomStage(params Stage.Type[] types)
        {
            List<Stage.Type> desiredTypes = new List<Stage.Type>(types);
            if (possibleStages.Count == 0)
            {
                GeneratePossibleStagesForCurrentTier();
            }

            Data.StageConfig currentStageConfig = null;
            
            for (int i = 0; i < possibleStages.Count; i++)
            {
                Data.StageConfig config = possibleStages[i];
                if (desiredTypes.Contains(config.Balance.TYPE))
                {
                    currentStageConfig = config;
                    break;
                }
            }

            possibleStages.Remove(currentStageConfig);

            return currentStageConfig;
        }

        /// <summary>
        /// Searches allStages in table order rather than the pool, so tier exclusions and earlier
        /// picks do not apply; returns null when no stage has the type.
        /// </summary>
        public Data.StageConfig GetFirstStageOfType(Stage.Type type)
        {
            for (int i = 0; i < allStages.Length; i++)
            {
                if (allStages[i].Balance.TYPE == type)
                {
                    return allStages[i];
                }
            }

            return null;
        }

        private void ParseStagesData()
        {
            allStages = new Data.StageConfig[stagesBalance.dataArray.Length];
            for (int i = 0; i < stagesBalance.dataArray.Length; i++)
            {
                StagesBalanceData stagesBalanceData = stagesBalance.dataArray[i];

                Data.StageConfig newStage = GenerateStageConfig(stagesBalanceData);
                List<Data.WaveConfig> newWaves = GenerateWaveConfig(stagesBalanceData);

                newStage.SetWaves(newWaves);
                newStage.SetData(stagesBalanceData);
                newStage.SetExcludedFromTiers(stagesBalanceData.Exclude);

                allStages[i] = newStage;
            }
        }

        private List<Data.WaveConfig> GenerateWaveConfig(StagesBalanceData stagesBalanceData)
        {
            List<Data.WaveConfig> waveConfigs = new List<Data.WaveConfig>();

            // Waves holds comma-separated keys into the waves table; each key is looked up after
            // Clean, and the resulting wave configs keep the listed order.
            string[] waveStrings = stagesBalanceData.Waves.Split(',');

            foreach (var waveKey in waveStrings)
            {
                WavesBalanceData waveData = GetWaveBalanceDataByKey(waveKey);
                // A missing key, such as the empty one after a trailing comma, is logged and skipped.
                if (waveData == null) { Debug.Log("Can't found WaveBalanceData with name " + waveKey + " for stage " + stagesBalanceData.Name); continue; }

                Data.WaveConfig waveConfig = new Data.WaveConfig();
                waveConfig.SetData(waveData);

                waveConfig.SetWaveTimeEvents(GenerateWaveTimeEvents(waveData));

                waveConfigs.Add(waveConfig);
            }

            return waveConfigs;
        }

        private List<Data.WaveTimeEventConfig> GenerateWaveTimeEvents(WavesBalanceData waveData)
        {
            // Waves and Intervalbetweenwaves are parallel lists matched by index, so event key i
            // pairs with delay i. Example: keys a,b,c with delays 0,1.5 give a 0, b 1.5 and c 0,
            // because a missing delay falls back to 0.
            string[] waveEvents = waveData.Waves.Split(',');
            string[] waveEventTimes = waveData.Intervalbetweenwaves.Split(',');
            List<Data.WaveTimeEventConfig> waveTimeEvents = new List<Data.WaveTimeEventConfig>();

            for (int i = 0; i < waveEvents.Length; i++)
            {
                WaveEventBalanceData waveEventBalance = GetWaveEventBalanceDataByKey(waveEvents[i]);
                // An unknown event key is logged and skipped, and its delay is skipped with it;
                // later keys keep their own indexes.
                if (waveEventBalance == null) { Debug.LogError("Can't found WaveEventBalance by key: " + waveEvents[i]); continue; }
                Data.WaveEventConfig waveEventConfig = CreateWaveEventConfig(waveEventBalance);
                if (waveEventConfig == null) { Debug.Log("Wave " + waveEvents[i] + " is null"); }

                // Enemiestype is a comma-separated list of Enemy.Type names, and Enum.Parse throws
                // ArgumentException for a name that is not a member.
                string[] waveEnemies = waveEventBalance.Enemiestype.Split(',');
                Enemy.Type[] enemyTypes = new Enemy.Type[waveEnemies.Length];
                for (int j = 0; j < waveEnemies.Length; j++)
                {
                    enemyTypes[j] = (Enemy.Type)Enum.Parse(typeof(Enemy.Type), waveEnemies[j]);
                }

                waveEventConfig.SetInterval(waveEventBalance.Spawinterval);
                var rotation = new Vector3(0, 0, 0);
                if (waveEventBalance.Flipx) { rotation.z = -180; }
                if (waveEventBalance.Flipy) { rotation.x = -180; }
                waveEventConfig.SetStartRotation( rotation);

                Vector2 pos = gameplayController.Reference.SplineController.GetPositionByName(waveEventBalance.position);
                waveEventConfig.SetInitialPosition(pos, waveEventBalance.position);
                waveEventConfig.SetEnemyRotation(enemyTypes);

                Data.WaveTimeEventConfig waveTime = new Data.WaveTimeEventConfig();
                if (waveEventTimes.Length >= i + 1)
                {
                    // Parsed with the invariant culture, so a delay such as 1.5 reads the same
                    // whatever the device locale.
                    waveTime.SetTime((float) Double.Parse(waveEventTimes[i], CultureInfo.InvariantCulture));
                }
                else
                {
                    waveTime.SetTime(0);
                }
                waveTime.SetWaveEventConfig(waveEventConfig);
                waveTimeEvents.Add(waveTime);
            }

            return waveTimeEvents;
        }

        private static Data.WaveEventConfig CreateWaveEventConfig(WaveEventBalanceData waveEvent)
        {
            Data.WaveEventConfig waveEventConfig = new Data.WaveEventConfig();

            if (waveEvent == null)
            {
                Debug.LogError("waveEvent is null");
                return null;
            }

            waveEventConfig.SetWaveEventType(waveEvent.WAVETYPE);
            waveEventConfig.SetSpline(waveEvent.Spline);
            waveEventConfig.SetKey(waveEvent.Key);

            return waveEventConfig;
        }

        private static Data.StageConfig GenerateStageConfig(StagesBalanceData stagesBalanceData)
        {
            Data.StageConfig newStage = null;
            // Clear and boss rows share the non-grid config class; only grid rows carry the
            // attack-phase start delay.
            switch (stagesBalanceData.TYPE)
            {
                case Stage.Type.Clear:
                case Stage.Type.Boss:
                    newStage = new Data.NonGridStageConfig();
                    break;
                case Stage.Type.Grid:
                    newStage = new Data.GridStageConfig();
                    ((Data.GridStageConfig)newStage).SetAttackPhaseDelay(stagesBalanceData.AttackPhaseStartDelay);
                    break;
            }

            return newStage;
        }

        WavesBalanceData GetWaveBalanceDataByKey(string targetKey)
        {
            targetKey = targetKey.Clean();
            // Array.Find returns the first row whose Key equals the cleaned key, or null when none
            // does, which the callers log and skip.
            return Array.Find(wavesBalance.dataArray, d => d.Key == targetKey);
        }

        WaveEventBalanceData GetWaveEventBalanceDataByKey(string targetKey)
        {
            targetKey = targetKey.Clean();
            return Array.Find(waveEventsBalance.dataArray, d => d.Key == targetKey);
        }
    }
}
