/*
 * A game state machine transition that adds no members to Transition.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class GameTransition : Transition
    {
        public GameTransition()
        {
        }
    }
}
