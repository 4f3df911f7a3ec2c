/*
 * A single player ship. It passes its trigger contacts on to anything that reacts to player ships,
 * is destroyed outright by enemy or hazard contact, and reports its removal through
 * OnShipRemovedEvent with a cause. OnPool caches the sibling movement, cannon and ability
 * components once. OnSpawn and OnDespawn add and remove the trigger and death handlers each time
 * the pooled object is reused. Death plays a twin or single explosion sound, depending on the
 * player's twin mode, before raising the removal event. RemoveSilently raises the event with the
 * twin-timer cause, without sound or damage.
 */
using SpawnPool = Pelsara.Galaga.Pooling.SimplePool;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Hazards;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    public class PlayerShip : BaseShip, IHitByHazard, IHitByEnemyShip
    {
        /// <summary>
        /// Shown only while the ship is invulnerable.
        /// </summary>
        [SerializeField] private GameObject invulnerabilityVisuals;
        [SerializeField] private GameObject playerShipModel;
        /// <summary>
        /// Ends for the electric beam that joins two ships.
        /// </summary>
        [SerializeField] private Transform beamConnectorPointLeft;
        [SerializeField] private Transform beamConnectorPointRight;
        [SerializeField] private Renderer playerShipRenderer;
        [SerializeField] private AudioContext explosionSound;
        /// <summary>
        /// Played instead of explosionSound when the player is in twin mode.
        /// </summary>
        [SerializeField] private AudioContext twinExplosionSound;

        /// <summary>
        /// Set through SetConfigData; the ability controller reads its ship type and ability list
        /// from it.
        /// </summary>
        private PlayerShipConfig playerShipConfig;
        private PlayerShipMovement movement;
        private PlayerShipCannon cannon;
        private PlayerShipAbilityController abilityContainer;

        // Events
        public enum RemoveCause { Destroyed, TwinTimer };
        public delegate void ShipRemovedDelegate(PlayerShip playerShip, RemoveCause removeCause);
        public event ShipRemovedDelegate OnShipRemovedEvent;

        // Services
        ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();

        public override DamageableType DamageableType
        {
            get { return DamageableType.Player; }
        }

        public GameObject PlayerShipModel
        {
            get { return playerShipModel; }
        }

        public Transform BeamConnectorPointLeft
        {
            get { return beamConnectorPointLeft; }
        }

        public Transform BeamConnectorPointRight
        {
            get { return beamConnectorPointRight; }
        }

        public Renderer PlayerShipRenderer
        {
            get { return playerShipRenderer; }
        }

        public PlayerShipConfig PlayerShipConfig
        {
            get { return playerShipConfig; }
        }

        private void DispatchOnShipRemovedEvent(RemoveCause removeCause)
        {
            if (OnShipRemovedEvent != null)
                OnShipRemovedEvent(this, removeCause);
        }

        public PlayerShipAbilityController AbilityContainer
        {
            get { return abilityContainer; }
        }

        public PlayerShipMovement Movement
        {
            get { return movement; }
        }

        public PlayerShipCannon Cannon
        {
            get { return cannon; }
        }

        /// <summary>
        /// Runs once per pooled instance, so the cached components stay valid across spawns.
        /// </summary>
        public override void OnPool()
        {
            base.OnPool();
            abilityContainer = GetComponent<PlayerShipAbilityController>();
            movement = GetComponent<PlayerShipMovement>();
            cannon = GetComponent<PlayerShipCannon>();
        }

        public override void OnSpawn()
        {
            // Both trigger events go to the same handler, so contacts reported either way are
            // passed on alike.
            triggerVolume.OnTriggerEnterEvent += OnTriggerVolumeEnter;
            triggerVolume.OnTriggerEnterWhenAlreadyContainedEvent += OnTriggerVolumeEnter;
            health.OnDiedEvent += OnDied;
        }

        public override void OnDespawn()
        {
            triggerVolume.OnTriggerEnterEvent -= OnTriggerVolumeEnter;
            triggerVolume.OnTriggerEnterWhenAlreadyContainedEvent -= OnTriggerVolumeEnter;
            health.OnDiedEvent -= OnDied;
            // Handlers are removed before the base despawn runs.
            base.OnDespawn();
        }

        public void SetConfigData(PlayerShipConfig playerShipConfig)
        {
            this.playerShipConfig = playerShipConfig;
        }

        private void OnTriggerVolumeEnter(TriggerVolume volume, Collider targetCollider)
        {
            // Every IHitByPlayerShip on the collider or its children is notified once per event.
            var targets = targetCollider.GetComponentsInChildren<IHitByPlayerShip>();
            foreach (var target  in targets)
                target.HitByPlayerShip(this);
        }

        private void OnDied()
        {
            // The sound is chosen before the removal event is raised.
            if (gameplayService.Reference.Player.InTwinMode)
            {
                audioService.Reference.PlaySound(twinExplosionSound);
            }
            else
            {
                audioService.Reference.PlaySound(explosionSound);
            }

            DispatchOnShipRemovedEvent(RemoveCause.Destroyed);
        }

        /// <summary>
        /// A ram shield ignores the collision. Otherwise the whole current health is removed, so
        /// one hit destroys the ship whatever its health.
        /// </summary>
        public void HitByEnemyShip(EnemyShip enemyShip)
        {
            if (gameplayService.Reference.Player.HasRamShield)
                return;

            health.DepleteHealth(health.CurrentHealth);
        }

        /// <summary>
        /// Hazards always destroy the ship, whether or not it has a ram shield.
        /// </summary>
        public void HitByHazard(Hazards.Hazard hazard)
        {
            health.DepleteHealth(Health.CurrentHealth);
        }

        /// <summary>
        /// Disabling the trigger volume stops collision handling for the ship, not just the
        /// visuals.
        /// </summary>
        public void MakeInvulnerable()
        {
            triggerVolume.EnableVolume(false);
            invulnerabilityVisuals.SetActive(true);
        }

        public void MakeVulnerable()
        {
            triggerVolume.EnableVolume(true);
            invulnerabilityVisuals.SetActive(false);
        }

        public void SetShipSwingAxis(ShipSwing.SwingAxis swingAxis)
        {
            ShipSwing shipSwing = GetComponent<ShipSwing>();
            shipSwing.SetSwingAxis(swingAxis);
        }

        public void PickedPickup(Pickups.PickUp pickUp)
        {
            gameplayService.Reference.Player.PickedPickup(pickUp);
        }

        /// <summary>
        /// Removes the ship from play without sound or health loss; listeners can tell this case
        /// apart by the TwinTimer cause.
        /// </summary>
        public void RemoveSilently()
        {
            DispatchOnShipRemovedEvent(RemoveCause.TwinTimer);
        }
    }
}
