/*
 * Plays the menu animation clip each time the object is enabled while the game state machine is in
 * the menu state.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.StateMachine.Game;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    [RequireComponent(typeof(PlayAnimation))]
    public class PlayerShipMenuAnimation : MonoBehaviour
    {
        private PlayAnimation playAnimation;
        private ServiceReference<GameStateMachine> gameStateMachine = new ServiceReference<GameStateMachine>();

        private void Awake()
        {
            playAnimation = GetComponent<PlayAnimation>();
        }

        private void OnEnable()
        {
            // Unity calls Awake before OnEnable, so playAnimation is already cached here.
            if (gameStateMachine.Reference.CurrentState is MenuGameState)
            {
                playAnimation.PlayAndReturnClipLength("MenuAnimation");
            }
        }
    }
}
