/*
 * Runs the score dialog as one state of the dialog state manager. Entering runs the base entry,
 * then has the controller refresh the score. A Continue action closes the dialog through the
 * manager.
 */
namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// The score card of the match; Continue closes it.
    /// </summary>
    public class ScoreDialogState : CommonDialogState<ScoreDialogController>
    {
        public ScoreDialogState(BackgammonDialogStateManager stateManager) : base(stateManager)
        {
        }

        public override string DialogName
        {
            get { return "ScoreDialog"; }
        }

        public override void OnEnter(BaseDialogState previousState, object data)
        {
            base.OnEnter(previousState, data);
            DialogController.UpdateScore();
        }

        public override void OnAction(DialogAction dialogAction, object data)
        {
            // Any other action, the back button included, leaves the score card open.
            if (dialogAction == DialogAction.Continue)
            {
                DialogStateManager.CloseCurrentDialogIfPresent(this);
            }
        }
    }
}
