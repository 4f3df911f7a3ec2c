/*
 * Play state type, instantiated along with the other play states by the play machine.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class BossDeadPlayState : PlayState
    {
    }
}
