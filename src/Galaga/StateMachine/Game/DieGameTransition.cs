/*
 * Transition type that moves the game from the play state to the end state.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class DieGameTransition : GameTransition
    {
        public DieGameTransition()
        {
        }
    }
}
