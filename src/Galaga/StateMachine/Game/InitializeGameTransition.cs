/*
 * Transition type that moves the game from startup into the menu state.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class InitializeGameTransition : GameTransition
    {
        public InitializeGameTransition()
        {
        }
    }
}
