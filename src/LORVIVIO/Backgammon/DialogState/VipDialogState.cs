/*
 * Runs the VIP offer dialog as one state of the dialog state manager. Entering refreshes the
 * controller's product details. A Purchase action starts buying the fixed VIP bundle through the
 * billing manager and then closes the dialog. The back button closes it without buying.
 */
namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// Offers the VIP bundle. Purchase starts that purchase and closes the dialog.
    /// </summary>
    public class VipDialogState : CommonDialogState<VipDialogController>
    {
        public VipDialogState(BackgammonDialogStateManager stateManager) : base(stateManager)
        {
        }

        public override string DialogName
        {
            get { return "VipDialog"; }
        }

        public override void OnEnter(BaseDialogState previousState, object data)
        {
            base.OnEnter(previousState, data);
            DialogController.UpdateProductDetails();
        }

        public override void OnAction(DialogAction dialogAction, object data)
        {
            if (dialogAction == DialogAction.Purchase)
            {
                Main.Instance.BillingManager.Purchase(Products.VipBundle);
            }
            // Any action other than Purchase or BackButton leaves the dialog open.
            if (dialogAction == DialogAction.Purchase || dialogAction == DialogAction.BackButton)
            {
                DialogStateManager.CloseCurrentDialogIfPresent(this);
            }
        }
    }
}
