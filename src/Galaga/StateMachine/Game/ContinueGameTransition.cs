/*
 * Transition type that takes the game from the end state back to play.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class ContinueGameTransition : GameTransition
    {
        public ContinueGameTransition()
        {
        }
    }
}
