using Dalmelor;
using LORVIVIO.StateManagement.States;

namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// Holds one instance of each dialog state and the open dialog, if any; at most one dialog is
    /// open at a time.
    /// </summary>
    public class BackgammonDialogStateManager : StateManager<BaseDialogState>
    {
        public BackgammonDialogStateManager()
        {
            QuestionDialog = new QuestionDialogState(this);
            UnlockDialog = new UnlockDialogState(this);
            VipDialog = new VipDialogState(this);
            ReviewDialog = new ReviewDialogState(this);
            InitialRollDialog = new InitialRollDialogState(this);
            ScoreDialog = new ScoreDialogState(this);
            ProviderSelectorDialog = new ProviderSelectorDialogState(this);
            CrossPromoDialog = new DalmelorCrossPromoDialogState(this);
        }

        public QuestionDialogState QuestionDialog { get; private set; }

        public UnlockDialogState UnlockDialog { get; private set; }

        public VipDialogState VipDialog { get; private set; }

        public ReviewDialogState ReviewDialog { get; private set; }

        public InitialRollDialogState InitialRollDialog { get; private set; }

        public ScoreDialogState ScoreDialog { get; private set; }

        public ProviderSelectorDialogState ProviderSelectorDialog { get; private set; }

        public DalmelorCrossPromoDialogState CrossPromoDialog { get; private set; }

        /// <summary>
        /// Opens the dialog with the data for its OnEnter, in place of the open one. Nothing opens
        /// when the dialog cannot open now or the open one blocks it.
        /// </summary>
        public void OpenDialog(BaseDialogState dialog, object data = null)
        {
            if (!dialog.CanOpen() || (CurrentState != null && CurrentState.BlockOtherDialogs(dialog)))
            {
                return;
            }
            SwitchTo(dialog, data);
        }

        /// <summary>
        /// Closes the open dialog; given a dialog, only when that one is open.
        /// </summary>
        public void CloseCurrentDialogIfPresent(BaseDialogState dialog = null)
        {
            if (CurrentState != null && (dialog == null || dialog == CurrentState))
            {
                SwitchTo(null, null);
            }
        }

        public void FireAction(DialogAction action, object data = null)
        {
            if (CurrentState != null)
            {
                CurrentState.OnAction(action, data);
            }
        }
    }
}
