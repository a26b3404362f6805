namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// Offers the one product whose id it is opened with. Purchase starts that purchase and closes
    /// the dialog; the screen below refreshes when the purchase completes.
    /// </summary>
    public class UnlockDialogState : CommonDialogState<UnlockDialogController>
    {
        private string _productId;

        public UnlockDialogState(BackgammonDialogStateManager stateManager) : base(stateManager)
        {
        }

        public override string DialogName
        {
            get { return "UnlockDialog"; }
        }

        public override void OnEnter(BaseDialogState previousState, object data)
        {
            base.OnEnter(previousState, data);
            _productId = (string)data;
            DialogController.UpdateProductDetails(_productId);
        }

        public override void OnAction(DialogAction dialogAction, object data)
        {
            if (dialogAction == DialogAction.Purchase)
            {
                Main.Instance.BillingManager.Purchase(_productId);
            }
            if (dialogAction == DialogAction.Purchase || dialogAction == DialogAction.BackButton)
            {
                DialogStateManager.CloseCurrentDialogIfPresent(this);
            }
        }
    }
}
