/*
 * Base type for game states; each subclass gets one instance in the game machine.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class GameState : State
    {
    }
}
