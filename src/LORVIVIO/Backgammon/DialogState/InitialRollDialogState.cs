namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// The opening roll over the gameplay screen. The model has rolled before it opens; its Roll
    /// button shows that roll, and the controller closes the dialog once someone goes first.
    /// </summary>
    public class InitialRollDialogState : CommonDialogState<InitialRollDialogController>
    {
        public InitialRollDialogState(BackgammonDialogStateManager stateManager) : base(stateManager)
        {
        }

        public override string DialogName
        {
            get { return "InitialRollDialog"; }
        }

        public override void OnEnter(BaseDialogState previousState, object data)
        {
            base.OnEnter(previousState, data);
            DialogController.Reset();
        }

        public override void OnAction(DialogAction dialogAction, object data)
        {
            if (dialogAction == DialogAction.InitialRoll)
            {
                DialogController.StartCoroutine(DialogController.Roll());
            }
        }
    }
}
