/*
 * Transition type that moves the game from the menu into play.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class StartGameTransition : GameTransition
    {
        public StartGameTransition()
        {
        }
    }
}
