/*
 * Drives GameStateMachine through its transitions by type and checks which state is current after
 * each one. Start enters StartUpGameState, and DoTransition<T> moves to the next state when T is
 * allowed from the current one. A transition that is not allowed throws InvalidOperationException
 * and leaves the current state as it was.
 */
using System;
using Pelsara.Galaga.StateMachine.Game;
using Xunit;

namespace Game.Tests
{
    public class GameStateMachineTests
    {
        [Fact]
        public void GameGoesFromStartUpThroughPlayAndGameOverBackToMenu()
        {
            var machine = new GameStateMachine();
            machine.Start();
            Assert.IsType<StartUpGameState>(machine.CurrentState);

            machine.DoTransition<InitializeGameTransition>();
            Assert.IsType<MenuGameState>(machine.CurrentState);
            machine.DoTransition<StartGameTransition>();
            Assert.IsType<PlayGameState>(machine.CurrentState);
            machine.DoTransition<DieGameTransition>();
            Assert.IsType<EndGameState>(machine.CurrentState);
            // Continue takes the end state back into play; a second death followed by
            // EndGameTransition then reaches game over.
            machine.DoTransition<ContinueGameTransition>();
            Assert.IsType<PlayGameState>(machine.CurrentState);
            machine.DoTransition<DieGameTransition>();
            machine.DoTransition<EndGameTransition>();
            Assert.IsType<GameOverGameState>(machine.CurrentState);
            machine.DoTransition<ResetGameTransition>();
            Assert.IsType<MenuGameState>(machine.CurrentState);
            // Only the current state reports IsCurrentState; the state left earlier does not.
            Assert.True(machine.CurrentState.IsCurrentState);
            Assert.False(machine.GetState<GameOverGameState>().IsCurrentState);
        }

        [Fact]
        public void TransitionNotAllowedFromTheCurrentStateThrows()
        {
            var machine = new GameStateMachine();
            machine.Start();
            machine.DoTransition<InitializeGameTransition>();

            // A death from the menu is not allowed.
            Assert.Throws<InvalidOperationException>(() => machine.DoTransition<DieGameTransition>());
            Assert.IsType<MenuGameState>(machine.CurrentState);
        }
    }
}
