/*
 * A generic finite state machine whose states and transitions are single shared objects created by
 * reflection. The constructor instantiates every type in the machine's assembly that is assignable
 * to TState or TTransition, other than those base types themselves. Subclass constructors then
 * register edges with CreateTransition and choose a start state with SetInitialState. Start enters
 * the initial state. DoTransition looks up the current state's edge for a transition type, exits
 * the old state, fires the transition, switches state, notifies listeners and enters the new
 * state. Because each type maps to one object, handlers added to a state or transition obtained
 * through GetState or GetTransition stay attached across every transition.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pelsara.Galaga.StateMachine
{
    public abstract class StateMachine<TState, TTransition>
       where TState : State, new()
       where TTransition : Transition, new()
    {
        public delegate void TransitionDelegate(TTransition transition, TState oldState, TState newState);

        /// <summary>
        /// Keyed by exact runtime type. GetState and GetTransition read from here, so asking for a
        /// type that was not found throws KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, TState> stateObjects = new Dictionary<Type, TState>();
        private Dictionary<Type, TTransition> transitionObjects = new Dictionary<Type, TTransition>();
        /// <summary>
        /// The outer key is the source state, the inner key the transition object and the value the
        /// target state. A state with no outgoing edges has no entry here.
        /// </summary>
        private Dictionary<TState, Dictionary<TTransition, TState>> transitions;
        private TState currentState;
        private TState previousState;
        private TState initialState;
        private const string INVALID_TRANSITION = "Cannot do transition '{0}' from current state '{1}'";

        public event TransitionDelegate OnTransitionEvent;

        public TState CurrentState { get { return this.currentState; } }

        /// <summary>
        /// The base constructor body runs before the subclass constructor body. By the time a
        /// subclass calls CreateTransition, the states and transitions exist and this dictionary is
        /// allocated.
        /// </summary>
        public StateMachine()
        {
            CreateStates();
            CreateTransitions();
            transitions = new Dictionary<TState, Dictionary<TTransition, TState>>();
        }

        private void CreateStates()
        {
            Assembly assembly = Assembly.GetAssembly(typeof(StateMachine<TState, TTransition>));

            Type[] types = assembly.GetTypes();

            for (int i = 0; i < types.Length; i++)
            {
                if (typeof(TState).IsAssignableFrom(types[i]))
                {
                    if (typeof(TState) != types[i])
                    {
                        // Activator.CreateInstance needs a public parameterless constructor on
                        // each found type, because the new() constraint covers only TState and
                        // TTransition themselves.
                        Object stateObject = Activator.CreateInstance(types[i]);
                        TState state = stateObject as TState;
                        this.stateObjects.Add(types[i], state);
                    }
                }
            }
        }

        private void CreateTransitions()
        {
            Assembly assembly = Assembly.GetAssembly(typeof(StateMachine<TState, TTransition>));

            Type[] types = assembly.GetTypes();

            for (int i = 0; i < types.Length; i++)
            {
                if (typeof(TTransition).IsAssignableFrom(types[i]))
                {
                    if (typeof(TTransition) != types[i])
                    {
                        Object transitionObject = Activator.CreateInstance(types[i]);
                        TTransition transition = transitionObject as TTransition;
                        this.transitionObjects.Add(types[i], transition);
                    }
                }
            }
        }

        protected void SetInitialState<T>()
            where T : TState
        {
            // Throws KeyNotFoundException if T was not among the states created by reflection.
            this.initialState = this.GetState<T>();
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            // Needs a prior SetInitialState call; otherwise currentState is null and the Enter
            // call fails.
            this.previousState = this.initialState;
            this.currentState = this.initialState;
            this.currentState.Enter();
            // IsCurrentState turns true only after Enter returns, so enter listeners still read
            // false.
            this.currentState.IsCurrentState = true;
        }

        /// <summary>
        /// Exit runs before IsCurrentState is cleared. Called before Start, currentState is null
        /// and the Exit call fails.
        /// </summary>
        public void Stop()
        {
            this.currentState.Exit();
            this.currentState.IsCurrentState = false;

            // After Stop, DoTransition fails on the null dictionary key until Start runs again.
            this.currentState = default(TState);
            this.previousState = default(TState);
        }

        public T GetState<T>()
            where T : TState
        {
            return this.stateObjects[typeof(T)] as T;
        }

        public T GetTransition<T>() where T : TTransition
        {
            return this.transitionObjects[typeof(T)] as T;
        }

        /// <summary>
        /// Registers one edge from T on U to V. Add throws ArgumentException if T already has an
        /// edge for U, so each state maps a given transition to one target only.
        /// </summary>
        protected void CreateTransition<T, U, V>()
            where T : TState
            where U : TTransition
            where V : TState
        {
            T oldState = this.GetState<T>();
            U transition = this.GetTransition<U>();
            V newState = this.GetState<V>();

            if (!this.transitions.ContainsKey(oldState))
            {
                this.transitions.Add(oldState, new Dictionary<TTransition, TState>());
            }

            Dictionary<TTransition, TState> transitionsDictionary = this.transitions[oldState];
            transitionsDictionary.Add(transition, newState);
        }

        /// <summary>
        /// Does a transition.
        /// </summary>
        /// <typeparam name="T">The type of the object parameter.</typeparam>
        public virtual void DoTransition<T>()
            where T : TTransition
        {
            T transition = this.GetTransition<T>();

            // Throws KeyNotFoundException when the current state has no outgoing edges at all,
            // rather than the InvalidOperationException below.
            Dictionary<TTransition, TState> statesByTransition = this.transitions[this.currentState];

            if (!statesByTransition.ContainsKey(transition))
            {
                // For example, DoTransition<ToBossPlayTransition> while in IntroPlayState lands
                // here, because that state only has the intro-complete edge.
                throw new InvalidOperationException(string.Format(INVALID_TRANSITION, typeof(T), this.currentState));
            }

            // Listeners rely on this order: the old state's exit, the transition's start event,
            // the switch and OnTransitionEvent, the transition's end event, then the new state's
            // enter.
            this.currentState.Exit();
            this.previousState = this.currentState;

            transition.FireInOldState();

            this.currentState = statesByTransition[transition];
            this.DispatchOnTransitionEvent(transition, this.previousState, this.currentState);

            transition.FireInNewState();

            this.currentState.Enter();

            // The flags change only after the new state's Enter. Until then the old state still
            // reads true and the new one false.
            this.previousState.IsCurrentState = false;
            this.currentState.IsCurrentState = true;
        }

        private void DispatchOnTransitionEvent(TTransition transition, TState oldState, TState newState)
        {
            if (this.OnTransitionEvent != null)
            { this.OnTransitionEvent(transition, oldState, newState); }
        }
    }
}
