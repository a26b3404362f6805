using LORVIVIO.EventBus;

namespace LORVIVIO.StateManagement.States
{
    /// <summary>
    /// Holds one current state. A change raises OnStatePreExit and exits the old state before
    /// the new one becomes current, then enters it and raises OnStateEnter.
    /// </summary>
    public abstract class StateManager<TState> where TState : class, IState<TState>
    {
        public event StateChangeHandler<TState> OnStateEnter;
        public event StateChangeHandler<TState> OnStatePreExit;

        public TState CurrentState { get; private set; }

        protected void SwitchTo(TState nextState, object data)
        {
            var previousState = CurrentState;
            if (previousState != null)
            {
                OnStatePreExit?.Invoke(previousState, data);
                previousState.OnExit(nextState, data);
            }

            CurrentState = nextState;
            if (nextState != null)
            {
                nextState.OnEnter(previousState, data);
                OnStateEnter?.Invoke(nextState, data);
            }
        }
    }
}
