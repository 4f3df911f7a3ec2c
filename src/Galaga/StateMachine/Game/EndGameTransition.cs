/*
 * Transition type that leads from the end state to the game-over state.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class EndGameTransition : GameTransition
    {
        public EndGameTransition()
        {
        }
    }
}
