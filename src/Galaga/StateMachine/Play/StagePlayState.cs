/*
 * Play state reached by the stage transition from intro-done, boss or hyperspace.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class StagePlayState : PlayState
    {
    }
}
