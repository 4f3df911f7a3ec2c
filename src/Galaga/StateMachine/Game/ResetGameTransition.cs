/*
 * Transition type from game over back to the menu; the UI manager listens to its start event.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class ResetGameTransition : GameTransition
    {
        public ResetGameTransition()
        {
        }
    }
}
