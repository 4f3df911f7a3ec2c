/*
 * Wires the game flow. Startup initializes into the menu, and the menu starts play. Death moves
 * play to the end state, which either continues back to play or ends in game over. A reset then
 * returns to the menu. Start enters StartUpGameState first.
 */
namespace Pelsara.Galaga.StateMachine.Game
{
    public class GameStateMachine : StateMachine<GameState, GameTransition>
    {
        public GameStateMachine()
        {
            CreateTransition<StartUpGameState, InitializeGameTransition, MenuGameState>();
            CreateTransition<MenuGameState, StartGameTransition, PlayGameState>();
            CreateTransition<PlayGameState, DieGameTransition, EndGameState>();
            CreateTransition<EndGameState, ContinueGameTransition, PlayGameState>();
            CreateTransition<EndGameState, EndGameTransition, GameOverGameState>();
            CreateTransition<GameOverGameState, ResetGameTransition, MenuGameState>();

            SetInitialState<StartUpGameState>();
        }
    }
}
