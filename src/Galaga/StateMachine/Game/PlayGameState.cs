/*
 * The only game state in which PlayStateMachine allows transitions.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class PlayGameState : GameState
    {
    }
}
