/*
 * Play state reached by the boss transition from intro-done, stage or hyperspace.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class BossPlayState : PlayState
    {
    }
}
