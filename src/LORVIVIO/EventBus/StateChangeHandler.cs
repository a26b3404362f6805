namespace LORVIVIO.EventBus
{
    /// <summary>
    /// Raised by a state manager around a state change, with the state concerned and the data
    /// handed to the change.
    /// </summary>
    public delegate void StateChangeHandler<in TState>(TState state, object data);
}
