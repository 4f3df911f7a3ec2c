/*
 * Game state reached on death, which leads either back to play or to game over.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class EndGameState : GameState
    {
    }
}
