/*
 * Base for states that a state machine enters and leaves. Each state raises its enter or exit
 * event before running the matching subclass hook, and the machine sets IsCurrentState.
 */
namespace Pelsara.Galaga.StateMachine
{
    public abstract class State
    {
        public delegate void VoidDelegate();
        
        public event VoidDelegate OnEnterEvent;
        public event VoidDelegate OnExitEvent;

        public bool IsCurrentState { get; internal set; }

        /// <summary>
        /// Listeners run before EnterState, so they see the state before its own setup.
        /// </summary>
        public void Enter()
        {
            DispatchOnEnterEvent();

            EnterState();
        }

        protected virtual void EnterState() { }

        public void Exit()
        {
            DispatchOnExitEvent();

            ExitState();
        }

        protected virtual void ExitState() { }

        protected void DispatchOnEnterEvent()
        {
            if (OnEnterEvent != null)
            { OnEnterEvent(); }
        }

        protected void DispatchOnExitEvent()
        {
            if (OnExitEvent != null)
            { OnExitEvent(); }
        }
    }
}
