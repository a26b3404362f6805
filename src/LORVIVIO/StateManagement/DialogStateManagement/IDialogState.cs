/*
 * Dialog state that adds, on top of the auto-open checks, whether it blocks another given dialog
 * state.
 */
namespace LORVIVIO.StateManagement.DialogStateManagement
{
    public interface IDialogState : IAutoOpenState
    {
        bool BlockOtherDialogs(IDialogState dialogState);
    }
}
