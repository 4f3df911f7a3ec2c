/*
 * Transition into BossPlayState, valid from intro-done, stage or hyperspace.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class ToBossPlayTransition : PlayTransition
    {
    }
}
