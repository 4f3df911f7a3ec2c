/*
 * Gives a player ship a limited life as a twin. A timer started in Awake, with its length read
 * from the twin spawn config, ends twin mode: it removes the ship silently, spawns a visual copy
 * that flies away and destroys this component. Losing the ship, or the player leaving twin mode,
 * destroys the component without the visual. The hyperspace state stops the timer on entry and
 * ends twin mode at once on exit. Remove destroys only this component, and OnDestroy then unhooks
 * the events.
 */
using Pelsara.Framework.Core;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.StateMachine.Play;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    [RequireComponent(typeof(PlayerShip))]
    public class PlayerTwinShip : MonoBehaviour
    {
        private ServiceReference<ConfigService> configService = default(ServiceReference<ConfigService>);
        private ServiceReference<GameplayController> gameplayController = default(ServiceReference<GameplayController>);

        private PlayerShip playerShip;
        private Routine twinShipExitRoutine;
        private Player player;
        private PlayStateMachine playStateMachine;

        private void Awake()
        {
            playerShip = GetComponent<PlayerShip>();
            player = gameplayController.Reference.Player;
            playStateMachine = gameplayController.Reference.PlayStateMachine;

            var seconds = configService.Reference.Config.TwinShipSpawnConfig.SecondsAfterDestroy;

            // Starts counting immediately, so the twin time begins when the component wakes.
            twinShipExitRoutine = Routine.WaitForSeconds(this, seconds, TwinModeTimerOver);

            playerShip.OnShipRemovedEvent += OnShipDestroyed;
            player.OnPlayerShipFormationChangeEvent += OnPlayerShipFormationChange;

            playStateMachine.GetState<HyperspacePlayState>().OnEnterEvent += OnEnterHyperspacePlayState;
            playStateMachine.GetState<HyperspacePlayState>().OnExitEvent += OnExitHyperspacePlayState;
        }

        private void OnDestroy()
        {
            playerShip.OnShipRemovedEvent -= OnShipDestroyed;
            player.OnPlayerShipFormationChangeEvent -= OnPlayerShipFormationChange;

            playStateMachine.GetState<HyperspacePlayState>().OnEnterEvent -= OnEnterHyperspacePlayState;
            playStateMachine.GetState<HyperspacePlayState>().OnExitEvent -= OnExitHyperspacePlayState;
        }

        private void OnShipDestroyed(PlayerShip playerShip, PlayerShip.RemoveCause removeCause)
        {
            Remove();
        }

        private void OnPlayerShipFormationChange(System.Collections.Generic.List<PlayerShip> playerShips)
        {
            // Reacts only once the player has left twin mode while this ship is still in the
            // formation.
            if (!player.InTwinMode && playerShips.Contains(playerShip))
            {
                Remove();
            }
        }

        private void OnEnterHyperspacePlayState()
        {
            twinShipExitRoutine.Stop();
        }

        private void OnExitHyperspacePlayState()
        {
            // Leaving hyperspace ends twin mode at once instead of resuming the stopped timer.
            TwinModeTimerOver();
        }

        private void Remove()
        {
            twinShipExitRoutine.Stop();
            Destroy(this);
        }

        private void TwinModeTimerOver()
        {
            playerShip.RemoveSilently();
            SpawnTwinShipVisual();
            Remove();
        }

        private void SpawnTwinShipVisual()
        {
            var shipType = playerShip.PlayerShipConfig.PlayerShipType;
            var twinShip = SimplePool.SpawnType(shipType, transform.position).GetComponent<TwinShipVisual>();
            twinShip.gameObject.SetActive(true);
            // Detached so that no parent moves it; its pose is then copied from this ship.
            twinShip.transform.SetParent(null);
            twinShip.transform.position = transform.position;
            twinShip.transform.rotation = transform.rotation;
            twinShip.FlyAwayFromPlayer();
        }
    }
}
