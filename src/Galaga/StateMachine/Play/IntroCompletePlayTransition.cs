/*
 * Transition that moves play from the intro state to the intro-done state.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class IntroCompletePlayTransition : PlayTransition
    {
    }
}
