/*
 * Base for transition objects. The state machine calls FireInOldState after exiting the old state
 * and FireInNewState before entering the new one, which raise the start and end events in that
 * order.
 */
namespace Pelsara.Galaga.StateMachine
{
    public abstract class Transition
    {
        public delegate void VoidDelegate();

        public event VoidDelegate OnStartTransitionEvent;
        public event VoidDelegate OnEndTransitionEvent;
        
        public void FireInOldState()
        {
            DispatchOnFireInOldStateEvent();
        }

        protected void DispatchOnFireInOldStateEvent()
        {
            if (OnStartTransitionEvent != null)
            { OnStartTransitionEvent(); }
        }

        public void FireInNewState()
        {
            DispatchOnFireInNewStateEvent();
        }

        protected void DispatchOnFireInNewStateEvent()
        {
            if (OnEndTransitionEvent != null)
            { OnEndTransitionEvent(); }
        }
    }
}
