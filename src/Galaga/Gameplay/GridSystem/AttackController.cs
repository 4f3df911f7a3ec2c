/*
 * Launches attacks from one formation grid. After the configured delay, up to MaxSimultaneosAttack
 * idle ships in non-shooting slots leave to dive, while a loop started at once makes one random
 * ship in a shooting slot fire per interval. When the last tracked diver is destroyed, the next
 * release is scheduled after IntervalBetweenAttacks. Eligible Bee or Butterfly divers may instead
 * split into several spawned ships, with a chance that grows after each failed roll. The
 * constructor starts everything; Stop ends the held routines and drops the subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Extensions;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Ship.Enemy.Actions;
using Pelsara.Galaga.Gameplay.Splines;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.GridSystem {
    public class AttackController {
        private Grid grid = null;
        private GridDifficultyConfig gridDifficulty;
        /// <summary>
        /// Read in the constructor, so the GameplayController service must be reachable before the
        /// grid builds this object.
        /// </summary>
        private ServiceReference<GameplayController> gameplayService;
        private ServiceReference<IAudioService> audioService;

        private Routine waitBeforeStartRoutine = null;
        private Routine waitBeforeNextEnemies = null;
        private Routine shootingEnemiesRoutine = null;
        private int alreadyTransformed = 0;

        /// <summary>
        /// Divers released by ReleaseEnemies and subscribed to; ships sent to attack by the grid
        /// through MakeEnemyAttack are not added, so they do not affect wave timing.
        /// </summary>
        private List<EnemyShip> attackingEnemies = new List<EnemyShip>();
		private static Enemy.Type[] ALLOWED_TO_TRANSFORM_ENEMIES_TYPE = new Enemy.Type [] { Enemy.Type.Bee, Enemy.Type.Butterfly};

        /// <summary>
        /// Each failed roll adds 0.15: 0.15, 0.30, 0.45; after six failures it is 1.05, above any
        /// Random.value, so the next eligible roll succeeds, and success resets it.
        /// </summary>
        private float defaultTransformChance = 0.15f;
        private float currentTransformChance = 0;
        private float chanceIncreaseEachFailedStep = 0.15f;
        private TransformationBalanceData transformationBalanceData = null;

        /// <summary>
        /// The attack phase starts inside the constructor, so shooting begins as soon as the grid
        /// creates this object and the first release follows after AttackPhaseDelay seconds.
        /// </summary>
        public AttackController(Grid targetGrid, GridDifficultyConfig targetDifficulty, GridStageConfig gridStageConfig) {
            transformationBalanceData = gameplayService.Reference.GridController.GetTransformationBalanceData();
            grid = targetGrid;
            gridDifficulty = targetDifficulty;
            alreadyTransformed = 0;
            currentTransformChance = defaultTransformChance;
            StartAttackPhase(gridStageConfig.AttackPhaseDelay);
        }

        /// <summary>
        /// Earlier start and shooting routines are stopped first so a repeated call leaves only one
        /// of each running.
        /// </summary>
        private void StartAttackPhase(float delay) {
            if (waitBeforeStartRoutine != null) {
                waitBeforeStartRoutine.Stop();
            }

            if (shootingEnemiesRoutine != null) {
                shootingEnemiesRoutine.Stop();
            }

            waitBeforeStartRoutine = Routine.WaitForSeconds(delay, ReleaseEnemies);
            shootingEnemiesRoutine = Routine.Start(EnemiesShootRoutine());
        }

        /// <summary>
        /// Runs until stopped: each pass fires at most one cannon, skipping the shot when no ship
        /// qualifies, and rereads the interval every time.
        /// </summary>
        private IEnumerator EnemiesShootRoutine() {
            while (true) {
                EnemyShip targetEnemy = GetEnemyForShoot();
                if (targetEnemy != null && targetEnemy.isActiveAndEnabled) {
                    targetEnemy.Cannon.Shoot();
                }

                Routine intervalRoutine = Routine.WaitForSeconds(gridDifficulty.GetIntervalBetweenShooters());
                yield return new LinkToStopRoutine(intervalRoutine);
                yield return intervalRoutine;
            }
        }

        private void ReleaseEnemies() {
            bool foundEnemy = false;
            // Removing a ship from its slot frees the slot, so the same ship is not picked twice.
            // Example: with a limit of 3 and two candidates, two ships dive and the third pick
            // finds nothing.
            for (int i = 0; i < gridDifficulty.MaxSimultaneosAttack; i++) {
                EnemyGridRelation enemyRelation = GetEnemyForDive();
                if (enemyRelation.gridSlot == null) {
                    continue;
                }

                grid.RemoveEnemyFromSlot(enemyRelation.gridSlot);
                EnemyShip targetEnemyShip = enemyRelation.enemyShip;
                targetEnemyShip.OnShipDestroyedEvent += OnShipDestroyed;
                attackingEnemies.Add(targetEnemyShip);

                MakeEnemyAttack(targetEnemyShip);

                foundEnemy = true;
            }

            // With no diver found, release is retried every 0.5 seconds on the same field, so Stop
            // still cancels it; once any ship dives, the next release waits for all tracked divers
            // to be destroyed.
            if (!foundEnemy) {
				waitBeforeStartRoutine = Routine.WaitForSeconds(0.5f, ReleaseEnemies);
            }
        }

        /// <summary>
        /// Also called by Grid when it evicts a ship to free a slot. A missing spline is only
        /// logged.
        /// </summary>
        public void MakeEnemyAttack(EnemyShip enemyShip) {
            Spline spline = gameplayService.Reference.SplineController.GetSpline(enemyShip.transform.position, enemyShip.Type);
            if (spline == null) {
                Debug.LogError("Can't found default spline for enemy type " + enemyShip.Type);
            }

            bool shouldTransform = ShouldBecomeATransformer(enemyShip);
            if (shouldTransform) {
                Routine.Start(TransformEnemyRoutine(enemyShip));
            } else {
                enemyShip.ActionController.OverwriteCurrentActionQueue(new DiveAction(spline, enemyShip.DiveSpeed));
            }
        }

        /// <summary>
        /// Health and position are captured before RunAway, and the spline is chosen for the
        /// parent's type at that position. Children of the balance data's type are placed there
        /// and, after one frame, sent along the spline and then away 0.15 seconds apart: with
        /// Quantity 3, at 0, 0.15 and 0.30 seconds.
        /// </summary>
        private IEnumerator TransformEnemyRoutine(EnemyShip targetEnemyShip) {
            audioService.Reference.PlaySound(targetEnemyShip.GetTransformSound());

            float currentShipHealth = targetEnemyShip.Health.CurrentHealth;
            Vector3 targetPosition = targetEnemyShip.transform.position;

            targetEnemyShip.RunAway();
            Spline typeSpline = gameplayService.Reference.SplineController.GetSpline(targetPosition, targetEnemyShip.Type);
            SimplePool.SpawnType(EffectPoolType.TransformSparkle, targetPosition, Quaternion.identity);

            EnemyShip[] toBeReleased = new EnemyShip[transformationBalanceData.Quantity];
            for (int i = 0; i < transformationBalanceData.Quantity; i++) {
                EnemyShip childShip = gameplayService.Reference.EnemyManager.SpawnEnemy(transformationBalanceData.Enemytype);
                childShip.Health.ChangeHealth(currentShipHealth);
                childShip.ActionController.AddActionsToQueue(true, true, true, true, new AssignPositionAction(targetPosition, new Vector3(0, 0, 0)));
                toBeReleased[i] = childShip;
            }

            yield return null;

            for (int i = 0; i < toBeReleased.Length; i++) {
                EnemyShip ship = toBeReleased[i];
                ship.ActionController.OverwriteCurrentActionQueue(new FollowSplineAction(typeSpline, ship.DiveSpeed), new RunAwayAction());
                yield return new WaitForSeconds(0.15f);
            }
        }

        /// <summary>
        /// Only a failed random roll raises the chance; no transformers, a reached cap or a wrong
        /// type leave it unchanged. A passed roll with Quantity 0 returns false without resetting
        /// the chance or counting a transformation.
        /// </summary>
        private bool ShouldBecomeATransformer(EnemyShip enemyShip) {
			if (gridDifficulty.TransformersPerGrid <= 0) {
				return false;
			}

			if (alreadyTransformed >= gridDifficulty.TransformersPerGrid) {
				return false;
			}

			if (!ALLOWED_TO_TRANSFORM_ENEMIES_TYPE.Contains(enemyShip.Type)) {
				return false;
			}

            if (UnityEngine.Random.value > currentTransformChance) {
                currentTransformChance += chanceIncreaseEachFailedStep;
                return false;
            }

            if (transformationBalanceData.Quantity == 0) {
                return false;
            }

            currentTransformChance = defaultTransformChance;
            alreadyTransformed++;
            return true;
        }

        /// <summary>
        /// Unsubscribes first so a ship is handled once. When the tracked list empties, any pending
        /// wave timer is replaced by a new one of IntervalBetweenAttacks seconds.
        /// </summary>
        private void OnShipDestroyed(EnemyShip enemyShip, Enemy.RemoveCause removeCause) {
            enemyShip.OnShipDestroyedEvent -= OnShipDestroyed;
            attackingEnemies.Remove(enemyShip);
            if (attackingEnemies.Count == 0) {
                if (waitBeforeNextEnemies != null) {
                    waitBeforeNextEnemies.Stop();
                }

                waitBeforeNextEnemies = Routine.WaitForSeconds(gridDifficulty.IntervalBetweenAttacks, ReleaseEnemies);
            }
        }

        private List<EnemyGridRelation> GetAvailableEnemies() {
            return GetAvailableEnemies(new Enemy.Type[] {
                   Enemy.Type.Alien,
                   Enemy.Type.Bee,
                   Enemy.Type.Butterfly,
                   Enemy.Type.Commander,
                   Enemy.Type.Dragonfly,
                   Enemy.Type.Scorpion,
                   Enemy.Type.Stingray
            });
        }

        /// <summary>
        /// Candidates come back in slot order, skipping null or free slots and ships whose action
        /// controller is busy; an empty type list accepts every type.
        /// </summary>
        private List<EnemyGridRelation> GetAvailableEnemies(params Enemy.Type[] allowedEnemyTypes) {
            List<EnemyGridRelation> candidates = new List<EnemyGridRelation>();
            for (int i = 0; i < grid.Slots.Length; i++) {
                GridSlot slot = grid.Slots[i];
                if (slot == null) {
                    continue;
                }

                if (slot.IsFree()) {
                    continue;
                }

                if (slot.CurrentShip.ActionController.IsBusy) {
                    continue;
                }

                if (allowedEnemyTypes.Length > 0 && !allowedEnemyTypes.Contains(slot.CurrentShip.Type)) {
                    continue;
                }

                candidates.Add(new EnemyGridRelation(slot, slot.CurrentShip));
            }

            return candidates;
        }

        /// <summary>
        /// Returns a random idle ship whose slot index CanShootFromPosition allows, or null.
        /// </summary>
        private EnemyShip GetEnemyForShoot() {
            List<EnemyGridRelation> availables = GetAvailableEnemies();
            availables.Shuffle();

            for (int i = 0; i < availables.Count; i++) {
                EnemyGridRelation availableEnemy = availables[i];
                if (!gridDifficulty.CanShootFromPosition(availableEnemy.gridSlot.Index)) {
                    continue;
                }

                return availableEnemy.enemyShip;
            }

            return null;
        }

        /// <summary>
        /// The reverse of GetEnemyForShoot: only slots that cannot shoot supply divers, so shooters
        /// stay in formation. With no candidate it returns a pair of nulls, which ReleaseEnemies
        /// detects by the null slot.
        /// </summary>
        private EnemyGridRelation GetEnemyForDive() {
            List<EnemyGridRelation> availables = GetAvailableEnemies();
            availables.Shuffle();

            if (availables.Count > 0) {
                for (int i = 0; i < availables.Count; i++) {
                    EnemyGridRelation availableEnemy = availables[i];
                    if (gridDifficulty.CanShootFromPosition(availableEnemy.gridSlot.Index)) {
                        continue;
                    }

                    return availableEnemy;
                }
            }

            return new EnemyGridRelation(null, null);
        }

        public void Stop() {
            for (int i = 0; i < attackingEnemies.Count; i++) {
                EnemyShip enemy = attackingEnemies[i];
                enemy.OnShipDestroyedEvent -= OnShipDestroyed;
            }
            attackingEnemies.Clear();

            if (shootingEnemiesRoutine != null) {
                shootingEnemiesRoutine.Stop();
            }

            if (waitBeforeNextEnemies != null) {
                waitBeforeNextEnemies.Stop();
            }

            if (waitBeforeStartRoutine != null) {
                waitBeforeStartRoutine.Stop();
            }
        }
    }

    /// <summary>
    /// Pairs a grid slot with the ship it held when chosen; a pair of nulls means no candidate.
    /// </summary>
    public struct EnemyGridRelation {
        public EnemyShip enemyShip;
        public GridSlot gridSlot;

        public EnemyGridRelation(GridSlot targetGridSlot, EnemyShip targetEnemyShip) {
            enemyShip = targetEnemyShip;
            gridSlot = targetGridSlot;
        }
    }
}
