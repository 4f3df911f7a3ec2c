/*
 * Game state that is left by starting a game and entered again after a reset.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class MenuGameState : GameState
    {
    }
}
