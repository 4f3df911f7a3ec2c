/*
 * Initial game state; the initialize transition leads from it to the menu.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class StartUpGameState : GameState
    {
    }
}
