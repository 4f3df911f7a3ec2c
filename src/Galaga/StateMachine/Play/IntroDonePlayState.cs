/*
 * Play state after the intro, which can branch to stage, hyperspace or boss.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class IntroDonePlayState : PlayState
    {
    }
}
