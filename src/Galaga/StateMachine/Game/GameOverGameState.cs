/*
 * Game state that follows the end state; a reset returns from it to the menu.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class GameOverGameState : GameState
    {
    }
}
