/*
 * Manages three abilities for one player ship: the main offensive ability, the main magnet and the
 * special ability deployed by slot. OnSpawn subscribes to game start and end, stage entry, the
 * hyperspace transition and the ship's own removal. It also runs the start and stage handlers at
 * once if those states are already current, so a ship spawned mid-game catches up. Game start
 * turns on the magnet and stage entry the offensive ability; hyperspace stops the offensive and
 * special abilities, and removal stops all three. OnDespawn removes every subscription.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Hazards;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.StateMachine;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    [RequireComponent(typeof(PlayerShip))]
    public class PlayerShipAbilityController : MonoBehaviour, IOnDespawn, IOnPool, IOnSpawn
    {
        /// <summary>
        /// Cached in OnPool; every handler below relies on it.
        /// </summary>
        private PlayerShip playerShip;

        /// <summary>
        /// None skips the forced deactivation in StopAbilities.
        /// </summary>
        [SerializeField] private AbilityType mainOffensiveAbilityType;

        private ServiceReference<GameplayController> gameService = new ServiceReference<GameplayController>();
        private ServiceReference<GameStateMachine> gameStateMachine = new ServiceReference<GameStateMachine>();
        private AbilityContainer mainOffensiveAbility = new AbilityContainer();
        private AbilityContainer mainMagnetAbility = new AbilityContainer();
        private AbilityContainer specialAbility = new AbilityContainer();

        public void OnPool()
        {
            playerShip = GetComponent<PlayerShip>();
        }

        public void OnSpawn()
        {
            gameStateMachine.Reference.GetTransition<StartGameTransition>().OnEndTransitionEvent += OnStartGamePlay;
            gameStateMachine.Reference.GetTransition<EndGameTransition>().OnEndTransitionEvent += OnEndGamePlay;
            gameService.Reference.PlayStateMachine.GetTransition<ToHyperspacePlayTransition>().OnStartTransitionEvent += StopAbilities;

            playerShip.OnShipRemovedEvent += OnShipDestroyed;

            // Catches up when the ship spawns after the start transition has already ended.
            if (gameStateMachine.Reference.GetState<PlayGameState>().IsCurrentState)
                OnStartGamePlay();

            var stagePlayState = gameService.Reference.PlayStateMachine.GetState<StagePlayState>();
            stagePlayState.OnEnterEvent += OnStageEnter;

            // Same catch-up for a stage that is already running.
            if (stagePlayState.IsCurrentState)
                OnStageEnter();
        }

        public void OnDespawn()
        {
            gameStateMachine.CachedReference.GetTransition<StartGameTransition>().OnEndTransitionEvent -= OnStartGamePlay;
            gameStateMachine.CachedReference.GetTransition<EndGameTransition>().OnEndTransitionEvent -= OnEndGamePlay;
            gameService.CachedReference.PlayStateMachine.GetTransition<ToHyperspacePlayTransition>().OnStartTransitionEvent -= StopAbilities;
            gameService.CachedReference.PlayStateMachine.GetState<StagePlayState>().OnEnterEvent -= OnStageEnter;
            // The removal handler may already have detached itself; removing a handler that is not
            // attached has no effect.
            playerShip.OnShipRemovedEvent -= OnShipDestroyed;
        }

        private void OnStartGamePlay()
        {
            mainMagnetAbility.ActivateAbility(AbilityType.MainMagnet, playerShip);
        }

        private void OnEndGamePlay()
        {
            mainMagnetAbility.ForceDeactivate();
        }

        private void OnShipDestroyed(PlayerShip playerShip, PlayerShip.RemoveCause removeCause)
        {
            // Stops everything, including the magnet that StopAbilities leaves running, then
            // detaches so a second removal does nothing here.
            StopAbilities();
            mainMagnetAbility.ForceDeactivate();
            playerShip.OnShipRemovedEvent -= OnShipDestroyed;
        }

        private void OnStageEnter()
        {
            mainOffensiveAbility.ActivateAbility(mainOffensiveAbilityType, playerShip);
        }

        private void StopAbilities()
        {
            // Hyperspace stops only these two; the magnet keeps running.
            if (mainOffensiveAbilityType != AbilityType.None)
                mainOffensiveAbility.ForceDeactivate();
            specialAbility.ForceDeactivate();
        }

        public BaseAbility DeploySpecialAbility(int slotIndex, GameObject activateAbilityEffect)
        {
            ShowActivateAbilityEffect(activateAbilityEffect);

            // The slot index selects from the ship config's AbilityTypes, so it must be valid
            // there as well as in the player's slot array.
            AbilityType abilityType = playerShip.PlayerShipConfig.AbilityTypes[slotIndex];
            return specialAbility.ActivateAbility(abilityType, playerShip);
        }

        private void ShowActivateAbilityEffect(GameObject activateAbilityEffect)
        {
            var effect = SimplePool.Spawn(activateAbilityEffect, new Vector3(), new Quaternion());
            effect.transform.SetParent(playerShip.transform);
            effect.transform.localPosition = Vector3.zero;
            effect.transform.localRotation = Quaternion.identity;
            // The effect is despawned after one second.
            Routine.WaitForSeconds(1, () => SimplePool.Despawn(effect));
        }
    }
}
