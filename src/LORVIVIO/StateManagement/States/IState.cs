/*
 * Entry and exit hooks, each given the other state and data.
 */
namespace LORVIVIO.StateManagement.States
{
    public interface IState<in TState>
    {
        void OnEnter(TState previousState, object data);

        void OnExit(TState nextState, object data);
    }
}
