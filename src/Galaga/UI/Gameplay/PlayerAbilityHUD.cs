/*
 * Wires player and state machine events to the ability grid once its screen initializes. At game
 * start and on each formation change, the icons are set and the slots relinked. Revival and the
 * start of the hyperspace transition only refresh the slots. Ability activations are forwarded
 * with their slot index so the grid can show its effect. The player cached here is used again in
 * OnDestroy to unsubscribe, so OnScreenInitialize must run before this object is destroyed.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.StateMachine.Game;
using Pelsara.Galaga.StateMachine.Play;
using UnityEngine;

namespace Pelsara.Galaga.UI.Gameplay
{
  public class PlayerAbilityHUD : MonoBehaviour, IOnScreenInitialize
  {
    [SerializeField]
    private PlayerAbilityGrid playerAbilityGrid;

    private readonly ServiceReference<GameStateMachine> gameStateMachine = new ServiceReference<GameStateMachine>();
    private readonly ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();
    private readonly ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();

    private Player player;

    public void OnScreenInitialize(UIBaseScreen baseScreen)
    {
      gameStateMachine.Reference.GetTransition<StartGameTransition>().OnStartTransitionEvent += OnStartGame;
      gameplayService.Reference.PlayStateMachine.GetTransition<ToHyperspacePlayTransition>().OnStartTransitionEvent += ResetGrid;
      player = gameplayService.Reference.Player;
      player.OnPlayerRevivedEvent += ResetGrid;
      player.OnPlayerShipFormationChangeEvent += OnPlayerShipFormationChange;
      player.PlayerAbilityController.OnAbilitiesActivatedEvent += OnAbilitiesActivated;
    }

    private void OnAbilitiesActivated(int abilitySlot, List<BaseAbility> abilities)
    {
      playerAbilityGrid.AbilityActivated(abilitySlot);
    }

    private void OnPlayerShipFormationChange(List<PlayerShip> playerShips)
    {
      // The event's own list is not used. Icons and links are both read from the cached player, so
      // they reflect its current ships.
      playerAbilityGrid.SetAbilitySlotIcons(player.PlayerShips);
      playerAbilityGrid.LinkPlayerDataToSlots(player);
    }

    private void ResetGrid()
    {
      playerAbilityGrid.Refresh();
    }

    private void OnStartGame()
    {
      OnPlayerShipFormationChange(player.PlayerShips);
    }

    private void OnDestroy()
    {
      gameStateMachine.CachedReference.GetTransition<StartGameTransition>().OnStartTransitionEvent -= OnStartGame;
      gameplayService.CachedReference.PlayStateMachine.GetTransition<ToHyperspacePlayTransition>().OnStartTransitionEvent -= ResetGrid;
      
      player.OnPlayerRevivedEvent -= ResetGrid;
      player.OnPlayerShipFormationChangeEvent -= OnPlayerShipFormationChange;
      player.PlayerAbilityController.OnAbilitiesActivatedEvent -= OnAbilitiesActivated;
    }
  }
}
