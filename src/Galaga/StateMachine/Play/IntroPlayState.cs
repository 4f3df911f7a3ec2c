/*
 * Initial play state, which only the intro-complete transition leaves.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class IntroPlayState : PlayState
    {
    }
}
