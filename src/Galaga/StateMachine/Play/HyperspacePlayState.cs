/*
 * Play state entered by the hyperspace transition from intro-done, stage or boss.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class HyperspacePlayState : PlayState
    {
    }
}
