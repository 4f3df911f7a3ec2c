/*
 * Base type for play transitions; each subclass gets one instance in the play machine.
 */
namespace Pelsara.Galaga.StateMachine.Play
{
    public class PlayTransition : Transition
    {
    }
}
