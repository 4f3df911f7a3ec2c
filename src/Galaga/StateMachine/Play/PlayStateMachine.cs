/*
 * Wires the play phase. The intro completes into an intro-done state, from which stage, hyperspace
 * and boss can each be reached. Each of those three can then move to either of the other two, but
 * not to itself. Every transition request is guarded by the game state machine: DoTransition
 * throws unless that machine's current state is PlayGameState, so play transitions may only be
 * requested during play.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.StateMachine.Game;

namespace Pelsara.Galaga.StateMachine.Play
{
    public class PlayStateMachine : StateMachine<PlayState, PlayTransition>
    {
        private ServiceReference<GameStateMachine> gameStateMachine;

        public PlayStateMachine()
        {
            CreateTransition<IntroPlayState, IntroCompletePlayTransition, IntroDonePlayState>();

            CreateTransition<IntroDonePlayState, ToStagePlayTransition, StagePlayState>();
            CreateTransition<IntroDonePlayState, ToHyperspacePlayTransition, HyperspacePlayState>();
            CreateTransition<IntroDonePlayState, ToBossPlayTransition, BossPlayState>();

            CreateTransition<StagePlayState, ToBossPlayTransition, BossPlayState>();
            CreateTransition<StagePlayState, ToHyperspacePlayTransition, HyperspacePlayState>();

            CreateTransition<BossPlayState, ToStagePlayTransition, StagePlayState>();
            CreateTransition<BossPlayState, ToHyperspacePlayTransition, HyperspacePlayState>();

            CreateTransition<HyperspacePlayState, ToStagePlayTransition, StagePlayState>();
            CreateTransition<HyperspacePlayState, ToBossPlayTransition, BossPlayState>();

            SetInitialState<IntroPlayState>();
        }

        /// <summary>
        /// Only transition requests are guarded. The inherited Start and Stop run whatever the game
        /// state is.
        /// </summary>
        public override void DoTransition<T>()
        {
            if (!this.IsInPlayGameState())
            {
                throw new System.InvalidOperationException("Attempted to modify the play state machine when game state machine was not in the play state");
            }

            base.DoTransition<T>();
        }

        private bool IsInPlayGameState()
        {
            // A null current state, as before Start or after Stop on the game machine, also fails
            // this check.
            return (this.gameStateMachine.Reference.CurrentState as PlayGameState) != null;
        }
    }
}
