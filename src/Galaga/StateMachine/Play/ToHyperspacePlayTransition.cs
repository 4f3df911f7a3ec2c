/*
 * Transition into HyperspacePlayState, valid from intro-done, stage or boss.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class ToHyperspacePlayTransition : PlayTransition
    {
    }
}
