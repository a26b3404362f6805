/*
 * Two boolean queries, CanOpen and AutoClear, for states to implement. IDialogState extends this
 * interface.
 */
namespace LORVIVIO.StateManagement
{
    public interface IAutoOpenState
    {
        bool CanOpen();

        bool AutoClear();
    }
}
