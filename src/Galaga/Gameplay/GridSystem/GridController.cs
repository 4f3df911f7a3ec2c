/*
 * Picks and drives the enemy grid for each stage. Awake turns the progression balance rows into
 * GridDifficultyConfig entries, collects every child Grid (including inactive ones) and
 * deactivates them all. Start subscribes to stage starts and to the reset-game transition. On a
 * grid stage, the current sector's config names which child grid to activate and initialize. Any
 * other stage, and any reset, disables and clears the current grid. Sector lookups past the end of
 * a balance table are clamped to its last entry.
 */
using System;
using System.Globalization;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Metagame;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.StateMachine.Game;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Extensions;
using UnityEngine.Serialization;

namespace Pelsara.Galaga.Gameplay.GridSystem
{
    public class GridController : MonoBehaviour
    {
   
        [HideInInspector, SerializeField] private string[] availableGridNames;

        /// <summary>
        /// Filled by UpdateAvailableGrids, in the same order as availableGridNames.
        /// </summary>
        [SerializeField, HideInInspector] private Grid[] availableGrids;
        [SerializeField] private GridProgressionBalance gridProgressionBalance;
        [SerializeField] private TransformationBalance transformationBalance;
        
        private Grid currentGrid;

        private Routine gridMovementRoutine;
        

        private ServiceReference<StageEventBusService> stageEventBusService;
        private ServiceReference<GameplayController> gameplayService;
        private ServiceReference<GameStateMachine> gameStateMachine;
        
        /// <summary>
        /// One entry per balance row, in row order, indexed by sector in
        /// GetGridProgressionBalanceData.
        /// </summary>
        private List<GridDifficultyConfig> gridProgression;

        public string[] AvailableGridNames => availableGridNames;
        public Grid CurrentGrid => currentGrid;

        private void Awake()
        {
           ParseGridBalanceData();
           UpdateAvailableGrids(true);
        }

        private void ParseGridBalanceData()
        {
            gridProgression = new List<GridDifficultyConfig>(gridProgressionBalance.dataArray.Length);
            for (int i = 0; i < gridProgressionBalance.dataArray.Length; i++)
            {
                var balanceData = gridProgressionBalance.dataArray[i];
                var data = new GridDifficultyConfig
                {
                    GridName = balanceData.Gridname,
                    Tier = balanceData.Tier,
                    IntervalBetweenAttacks = balanceData.IntervalBetweenAttacks,
                    MaxSimultaneosAttack = balanceData.Maxsimultaneosattack,
                    TransformersPerGrid = balanceData.Transformerspergrid
                };
                data.SetShootPosition(balanceData.GridShootPosition);
                data.SetIntervalBetweenShooter(balanceData.MinMaxIntervalBetweenShooters);
                gridProgression.Add(data);
            }
        }

        private void Start()
        {
            stageEventBusService.Reference.OnStageStartEvent += OnStageStart;
            gameStateMachine.Reference.GetTransition<ResetGameTransition>().OnStartTransitionEvent += OnResetGameTransitionStart;
        }

        private void OnResetGameTransitionStart()
        {
            ResetGrid();
        }

        /// <summary>
        /// Disables the active grid, deactivates its GameObject and drops the reference. It does
        /// nothing when no grid is active, so repeated calls are harmless.
        /// </summary>
        private void ResetGrid()
        {
            if(currentGrid != null)
            {
                currentGrid.Disable();
                currentGrid.gameObject.SetActive(false);
                currentGrid = null;
            }
        }

        private void OnDestroy()
        {
            stageEventBusService.CachedReference.OnStageStartEvent -= OnStageStart;
        }

        private void OnStageStart(StageConfig stageData)
        {
            // Only the exact GridStageConfig type selects a grid. A subclass of it, like any other
            // stage type, goes through the null branch and just clears the grid.
            if (stageData.GetType() == typeof(GridStageConfig))
            {
                SelectGrid((GridStageConfig)stageData);
            }
            else
            {
                SelectGrid(null);
            }
        }

        public void SelectGrid(GridStageConfig gridConfig)
        {
            // The previous grid is always cleared first, so at most one grid is active after this
            // call.
            ResetGrid();

            if (gridConfig != null)
            {
                var gridProgressionData = GetGridProgressionBalanceData();
                // An empty name is logged but not stopped: the lookup below still runs and falls
                // back to the first grid.
                if (string.IsNullOrEmpty(gridProgressionData.GridName))
                {
                    Debug.LogError("Grid with empty name for stage ");
                }

                currentGrid = GetGridByName(gridProgressionData.GridName);
                currentGrid.gameObject.SetActive(true);
                currentGrid.Initialize(gridConfig, gridProgressionData);
            }
        }

        private Grid GetGridByName(string gridName)
        {
            // Compares against GameObject names with an ordinal, case-sensitive match. When
            // nothing matches it logs an error and returns the first grid.
            for(int i = 0; i < availableGrids.Length; i++)
            {
                var grid = availableGrids[i];
                if (string.Equals(grid.name, gridName))
                {
                    return grid;
                }
            }
            Debug.LogError("Can't found grid with name "+ gridName+" returning 0 instead");
            return availableGrids[0]; 
        }

        public void UpdateAvailableGrids(bool disableAll)
        {
            // Passing true includes inactive children, which matters because grids are kept
            // deactivated until one is selected.
            availableGrids = GetComponentsInChildren<Grid>(true);
            availableGridNames = new string[availableGrids.Length];

            for (int i = 0; i < availableGrids.Length; i++)
            {
                var grid = availableGrids[i];
                availableGridNames[i] = grid.name;
                if (disableAll)
                {
                    grid.gameObject.SetActive(false);
                }
            }
        }

        public GridDifficultyConfig GetGridProgressionBalanceData()
        {
            // Example: with 3 progression entries and sector 5, the sector is clamped to 2, so the
            // last entry is returned.
            var sector = gameplayService.Reference.SectorController.Sector;
            
            if (sector > gridProgression.Count - 1)
            {
                sector = gridProgression.Count - 1;
            }

            return gridProgression[sector];
        }

        public TransformationBalanceData GetTransformationBalanceData()
        {
            var sector = gameplayService.Reference.SectorController.Sector;
            
            // The same clamp is applied to the transformation table, which is indexed separately,
            // so the two tables may have different lengths.
            if (sector > transformationBalance.dataArray.Length - 1)
            {
                sector = transformationBalance.dataArray.Length - 1;
            }
            
            return transformationBalance.dataArray[sector];
        }
    }

    [Serializable]
    public struct GridDifficultyConfig
    {
        public string GridName;
        public int Tier;
        public float IntervalBetweenAttacks;
        public int MaxSimultaneosAttack;
        public int TransformersPerGrid;

        /// <summary>
        /// shootPosition is an array, so copies of this struct share one array.
        /// </summary>
        private bool[] shootPosition;
        private float minIntervalBetween;
        private float maxIntervalBetween;

        public void SetShootPosition(string gridShootPosition)
        {
            // Example: "1,0,1" gives true, false, true. Any entry that does not equal "1" after
            // Clean is false.
            var split = gridShootPosition.Split(',');
            shootPosition = new bool[split.Length];
            for (int i = 0; i < split.Length; i++)
            {
                var current = split[i].Clean();
                shootPosition[i] = string.Equals(current, "1");
            }
        }
        
        /// <summary>
        /// "0.5,1.5" gives min 0.5 and max 1.5, in any culture. Any other count of values falls back
        /// to 1 and 2.
        /// </summary>
        public void SetIntervalBetweenShooter(string minMaxIntervalBetweenShooters)
        {
            minMaxIntervalBetweenShooters = minMaxIntervalBetweenShooters.Clean();
            var split = minMaxIntervalBetweenShooters.Split(',');
            if (split.Length != 2)
            {
                Debug.LogWarning("something wrong with the data on SetIntervalBetweenShooter, using default ones instead ");
                minIntervalBetween = 1;
                maxIntervalBetween = 2;
                return;
            }
            this.minIntervalBetween = float.Parse(split[0], CultureInfo.InvariantCulture);
            this.maxIntervalBetween = float.Parse(split[1], CultureInfo.InvariantCulture);            
            
        }

        public float GetIntervalBetweenShooters()
        {
            // Picks a random float between the parsed min and max; with the fallback values it
            // lies between 1 and 2.
            return Random.Range(minIntervalBetween, maxIntervalBetween);
        }

        public bool CanShootFromPosition(int index)
        {
            // The index must be less than the number of comma-separated entries given to
            // SetShootPosition, or the array access throws.
            return shootPosition[index];
        }
    }
}
