/*
 * Keeps the formation slots of one grid and the AttackController that launches attacks from them.
 * AttachEnemyToSlot places a ship in a free slot of its type, else in any free slot, else evicts a
 * ship by sending it to attack; enemiesUsingGrid maps each placed ship to its slot until it is
 * destroyed or removed. Initialize must run before a full grid is attached to, since eviction uses
 * the attack controller, and Disable stops the controller and clears the slots.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.Splines;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Pelsara.Galaga.Data;

namespace Pelsara.Galaga.Gameplay.GridSystem {
    public class GridAttribute : PropertyAttribute {
        public GridAttribute() : base() {
        }
    }

    [RequireComponent(typeof(Animation))]
    public class Grid : MonoBehaviour {
        [SerializeField]
        private Vector2 gridSize = default;
        [SerializeField]
        private Transform gridSlotPrefab = default;
        [SerializeField]
        private int gridX = default;
        [SerializeField]
        private int gridY = default;
        /// <summary>
        /// Entries may be null and are skipped by every loop here.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private GridSlot[] slots = default;
        private GridDifficultyConfig currentGridDifficulty;
        private AttackController attackController = null;
        private GridStageConfig gridStageConfig = null;

        [Multiline(6)]
        [SerializeField]
        private string gridPattern = string.Empty;
        [Multiline(6)]
        [SerializeField]
        private string gridOrder = string.Empty;
        /// <summary>
        /// Each attached ship and its slot; filled only by AttachEnemyToSlot and emptied through
        /// RemoveEnemyFromSlot and Initialize.
        /// </summary>
        private Dictionary<EnemyShip, GridSlot> enemiesUsingGrid = new Dictionary<EnemyShip, GridSlot>();

        public GridSlot[] Slots {
            get {
                return slots;
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the ship is already attached.
        /// </summary>
        public GridSlot AttachEnemyToSlot(EnemyShip enemyShip) {
            GridSlot slot = GetSlot(enemyShip);

            slot.AssignShip(enemyShip);
            enemiesUsingGrid.Add(enemyShip, slot);
            enemyShip.OnShipDestroyedEvent += OnShipDestroyed;
            return slot;
        }

        private GridSlot GetSlot(EnemyShip targetEnemyShip) {
            return GetSlot(targetEnemyShip, (int)targetEnemyShip.Type, false);
        }

        /// <summary>
        /// targetGridTypeInt acts only as a retry counter: the first pass needs a slot whose
        /// EnemiesType equals the ship's type, later passes take any free slot. A type value of 0
        /// skips the fallback and goes straight to eviction even when other slots are free; with no
        /// free slot, a value of 3 scans three more times before evicting.
        /// </summary>
        private GridSlot GetSlot(EnemyShip targetEnemyShip, int targetGridTypeInt, bool acceptDifferent) {
            for (int i = 0; i < slots.Length; i++) {
                GridSlot slot = slots[i];
                if (slot == null) {
                    continue;
                }

                if (!slot.IsFree()) {
                    continue;
                }

                if (!acceptDifferent && slot.EnemiesType != (int)targetEnemyShip.Type) {
                    continue;
                }

                return slot;
            }

            if (targetGridTypeInt > 0) {
                targetGridTypeInt--;
                return GetSlot(targetEnemyShip, targetGridTypeInt, true);
            }

            // Every slot is full here: a ship of the same type, or else any ship holding a slot, is
            // sent to attack and its slot is handed over.
            return MakeRoomForEnemy(targetEnemyShip.Type);
        }

        /// <summary>
        /// The map entry and subscription are dropped before the slot is cleared; an empty slot is
        /// only cleared.
        /// </summary>
        public void RemoveEnemyFromSlot(GridSlot targetSlot) {
            EnemyShip enemy = targetSlot.CurrentShip;
            if (enemy != null) {
                enemy.OnShipDestroyedEvent -= OnShipDestroyed;
                enemiesUsingGrid.Remove(enemy);
            }

            targetSlot.Clear();
        }

        /// <summary>
        /// When no ship of this type holds a slot, the slot of any ship holding one is taken.
        /// </summary>
        private GridSlot MakeRoomForEnemy(Enemy.Type type) {
            // First throws when no ship is attached. The chosen ship is sent to attack while still
            // in its slot, then removed.
            GridSlot slot = GetSlotUsedByType(type) ?? enemiesUsingGrid.Values.First();
            if (!slot.IsFree()) {
                attackController.MakeEnemyAttack(slot.CurrentShip);
                RemoveEnemyFromSlot(slot);
            }

            return slot;
        }

        private GridSlot GetSlotUsedByType(Enemy.Type type) {
            foreach (KeyValuePair<EnemyShip, GridSlot> enemySlot in enemiesUsingGrid) {
                if (enemySlot.Key.Type == type) {
                    return enemySlot.Value;
                }
            }

            return null;
        }

        private void OnShipDestroyed(EnemyShip enemyShip, Enemy.RemoveCause removeCause) {
            // Only attached ships are subscribed, so the lookup finds an entry for every ship that
            // reaches here.
            RemoveEnemyFromSlot(enemiesUsingGrid[enemyShip]);
        }

        /// <summary>
        /// The new AttackController starts its attack phase in its constructor, so attacks begin
        /// from this call.
        /// </summary>
        public void Initialize(GridStageConfig targetGridStageConfig, GridDifficultyConfig targetGridDifficulty) {
            ClearGrid();
            currentGridDifficulty = targetGridDifficulty;
            gridStageConfig = targetGridStageConfig;
            enemiesUsingGrid.Clear();
            attackController = new AttackController(this, currentGridDifficulty, gridStageConfig);
        }

        public void Disable() {
            if (attackController != null) {
                attackController.Stop();
            }
            attackController = null;
            ClearGrid();
        }

        /// <summary>
        /// Unsubscribes slot ships before clearing; the map itself is emptied only in Initialize.
        /// </summary>
        private void ClearGrid() {
            for (int i = 0; i < slots.Length; i++) {
                GridSlot slot = slots[i];
                if (slot == null) {
                    continue;
                }

                if (slot.CurrentShip != null) {
                    slot.CurrentShip.OnShipDestroyedEvent -= OnShipDestroyed;
                }
                slot.Clear();
            }
        }
    }
}
