using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    /// <summary>
    /// The player: owns the formation of player ships under this object, spawns and removes them,
    /// keeps the settings every ship shares (shooting, shot count, fire rate, swing axis,
    /// invulnerability) and reports deaths, revivals, formation changes and collected pickups.
    /// </summary>
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// The most shots a volley can hold: the cannon's shot distribution goes up to five.
        /// </summary>
        private const int MAX_SHOT_COUNT = 5;
        private const int DEFAULT_SHOT_COUNT = 1;
        private const float DEFAULT_FIRE_RATE = 1f;

        [SerializeField] private ElectricBeam electricBeamPrefab;

        // Events
        public delegate void VoidDelegate();
        public event VoidDelegate OnPlayerDiedEvent;
        public event VoidDelegate OnPlayerRevivedEvent;
        public delegate void FormationChangeDelegate(List<PlayerShip> playerShips);
        public event FormationChangeDelegate OnPlayerShipFormationChangeEvent;
        public delegate void PickupDelegate(PickUp pickUp);
        public event PickupDelegate CollectedPickupEvent;

        // Services
        private ServiceReference<GameDataController> gameDataController = new ServiceReference<GameDataController>();

        // Parts
        private PlayerShipFactory playerShipFactory;
        private PlayerShipFormation playerShipFormation;
        private PlayerElectricBeamController electricBeamController;
        private PlayerShipMaterialControl materialControl;
        private PlayerAbilityController playerAbilityController;
        private PlayerShipMovement playerShipMovement;
        private BoostController boostController;

        // State shared by every ship, also applied to ships spawned later
        private readonly List<PlayerShip> playerShips = new List<PlayerShip>();
        private bool isAlive;
        private bool inTwinMode;
        private bool hasRamShield;
        private bool allowShooting = true;
        private bool invulnerable;
        private int shotCount = DEFAULT_SHOT_COUNT;
        private float fireRate = DEFAULT_FIRE_RATE;
        /// <summary>
        /// Null until SetSwingAxis is called; until then each ship keeps the axis the factory gave.
        /// </summary>
        private ShipSwing.SwingAxis? swingAxis;

        #region Properties
        /// <summary>
        /// The ships from left to right; the first one is the main ship.
        /// </summary>
        public List<PlayerShip> PlayerShips
        {
            get { return playerShips; }
        }

        public bool IsAlive
        {
            get { return isAlive; }
        }

        /// <summary>
        /// True while more than one ship flies in the formation.
        /// </summary>
        public bool InTwinMode
        {
            get { return inTwinMode; }
        }

        public bool HasRamShield
        {
            get { return hasRamShield; }
            set { hasRamShield = value; }
        }

        public PlayerAbilityController PlayerAbilityController
        {
            get { return playerAbilityController; }
        }

        public PlayerShipMovement PlayerShipMovement
        {
            get { return playerShipMovement; }
        }

        public BoostController BoostController
        {
            get { return boostController; }
        }
        #endregion

        /// <summary>
        /// Builds the parts and spawns the selected ship, so a ship exists before any Start.
        /// </summary>
        private void Awake()
        {
            playerAbilityController = GetComponent<PlayerAbilityController>();
            playerShipMovement = GetComponent<PlayerShipMovement>();
            materialControl = GetComponent<PlayerShipMaterialControl>();
            boostController = new BoostController(this);
            playerShipFactory = new PlayerShipFactory();
            playerShipFormation = new PlayerShipFormation(this);
            electricBeamController = new PlayerElectricBeamController(this, electricBeamPrefab);

            SpawnSingleShip(gameDataController.Reference.GameData.SelectedPlayerShip);
            DispatchFormationChangeEvent();
        }

        #region Ships
        /// <summary>
        /// Joins a rescued twin to the formation; it leaves again when its PlayerTwinShip timer ends.
        /// </summary>
        public void AddShip(PlayerShipConfig playerShipConfig)
        {
            PlayerShip playerShip = SpawnShip(playerShipConfig);
            playerShip.gameObject.AddComponent<PlayerTwinShip>();
            inTwinMode = true;
            DispatchFormationChangeEvent();
        }

        /// <summary>
        /// Swaps the whole formation for one ship of the given config (ship select).
        /// </summary>
        public void ReplaceShip(PlayerShipConfig playerShipConfig)
        {
            SpawnSingleShip(playerShipConfig);
            DispatchFormationChangeEvent();
        }

        /// <summary>
        /// Brings the selected ship back after a continue; power-ups collected in the run are kept.
        /// </summary>
        public void RespawnShipToContinue()
        {
            SpawnSingleShip(gameDataController.Reference.GameData.SelectedPlayerShip);
            if (OnPlayerRevivedEvent != null)
                OnPlayerRevivedEvent();
            DispatchFormationChangeEvent();
        }

        /// <summary>
        /// Back to a fresh selected ship at the start position with the default power-ups, for the
        /// next run.
        /// </summary>
        public void ResetShip()
        {
            shotCount = DEFAULT_SHOT_COUNT;
            fireRate = DEFAULT_FIRE_RATE;
            hasRamShield = false;
            boostController.Clear();
            transform.position = playerShipMovement.StartPosition;
            SpawnSingleShip(gameDataController.Reference.GameData.SelectedPlayerShip);
            DispatchFormationChangeEvent();
        }

        /// <summary>
        /// Replaces every ship with one ship of the given config.
        /// </summary>
        private void SpawnSingleShip(PlayerShipConfig playerShipConfig)
        {
            DespawnAllShips();
            SpawnShip(playerShipConfig);
            isAlive = true;
            inTwinMode = false;
        }

        private PlayerShip SpawnShip(PlayerShipConfig playerShipConfig)
        {
            PlayerShip playerShip = playerShipFactory.GetPlayerShip(playerShipConfig);
            playerShip.transform.SetParent(transform, false);
            playerShip.transform.localPosition = Vector3.zero;
            playerShip.transform.localRotation = Quaternion.identity;

            // The factory turns the cannon off in hyperspace; it also stays off while shooting is
            // not allowed.
            playerShip.Cannon.enabled = playerShip.Cannon.enabled && allowShooting;
            playerShip.Cannon.ShotCount = shotCount;
            if (swingAxis.HasValue)
                playerShip.SetShipSwingAxis(swingAxis.Value);
            if (invulnerable)
                playerShip.MakeInvulnerable();
            else
                playerShip.MakeVulnerable();

            playerShip.OnShipRemovedEvent += OnShipRemoved;
            materialControl.AddShip(playerShip);
            playerShips.Add(playerShip);
            ApplyFireRate(playerShip);
            return playerShip;
        }

        private void OnShipRemoved(PlayerShip playerShip, PlayerShip.RemoveCause removeCause)
        {
            if (removeCause == PlayerShip.RemoveCause.Destroyed)
            {
                playerShip.SpawnExplosion();
            }

            DespawnShip(playerShip);

            if (playerShips.Count == 0)
            {
                isAlive = false;
                inTwinMode = false;
                if (OnPlayerDiedEvent != null)
                    OnPlayerDiedEvent();
                return;
            }

            // Twin mode is updated first: a twin that stays alone reads it on the event and ends
            // its own timer.
            inTwinMode = playerShips.Count > 1;
            DispatchFormationChangeEvent();
        }

        private void DespawnAllShips()
        {
            while (playerShips.Count > 0)
            {
                PlayerShip playerShip = playerShips[playerShips.Count - 1];
                // Unhooked first, so the quiet removal reaches only the ship's own listeners: its
                // abilities stop and a twin timer ends instead of outliving the pooled ship.
                playerShip.OnShipRemovedEvent -= OnShipRemoved;
                playerShip.RemoveSilently();
                DespawnShip(playerShip);
            }
        }

        private void DespawnShip(PlayerShip playerShip)
        {
            playerShip.OnShipRemovedEvent -= OnShipRemoved;
            materialControl.RemoveShip(playerShip);
            playerShips.Remove(playerShip);
            SimplePool.Despawn(playerShip.gameObject);
        }

        private void DispatchFormationChangeEvent()
        {
            if (OnPlayerShipFormationChangeEvent != null)
                OnPlayerShipFormationChangeEvent(playerShips);
        }
        #endregion

        #region Ship settings
        public void SetSwingAxis(ShipSwing.SwingAxis swingAxis)
        {
            this.swingAxis = swingAxis;
            foreach (PlayerShip playerShip in playerShips)
                playerShip.SetShipSwingAxis(swingAxis);
        }

        public void SetAllowShooting(bool allowShooting)
        {
            this.allowShooting = allowShooting;
            foreach (PlayerShip playerShip in playerShips)
                playerShip.Cannon.enabled = allowShooting;
        }

        /// <summary>
        /// Adds shots to every volley, up to five.
        /// </summary>
        public void IncreaseShotCount(int amount)
        {
            shotCount = Mathf.Min(shotCount + amount, MAX_SHOT_COUNT);
            foreach (PlayerShip playerShip in playerShips)
                playerShip.Cannon.ShotCount = shotCount;
        }

        /// <summary>
        /// Raises the lasting fire rate multiplier by amount (1 to 2 doubles it).
        /// </summary>
        public void IncreaseFireRate(int amount)
        {
            fireRate += amount;
            ApplyFireRate();
        }

        /// <summary>
        /// Sets every cannon's boost to the lasting fire rate times the running timed boost.
        /// </summary>
        public void ApplyFireRate()
        {
            foreach (PlayerShip playerShip in playerShips)
                ApplyFireRate(playerShip);
        }

        private void ApplyFireRate(PlayerShip playerShip)
        {
            playerShip.Cannon.FireRateBoost = fireRate * boostController.FireRateMultiplier;
        }

        public void MakeInvulnerable()
        {
            invulnerable = true;
            foreach (PlayerShip playerShip in playerShips)
                playerShip.MakeInvulnerable();
        }

        public void MakeVulnerable()
        {
            invulnerable = false;
            foreach (PlayerShip playerShip in playerShips)
                playerShip.MakeVulnerable();
        }
        #endregion

        public void HighlightShips(Color color)
        {
            materialControl.Highlight(color);
        }

        public void PickedPickup(PickUp pickUp)
        {
            if (CollectedPickupEvent != null)
                CollectedPickupEvent(pickUp);
        }

        /// <summary>
        /// How far the finger has moved the formation from where it started.
        /// </summary>
        public Vector3 GetOffsetFromStartPosition()
        {
            return transform.position - playerShipMovement.StartPosition;
        }
    }
}
