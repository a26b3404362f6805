/*
 * Draws the store items on entry and passes the product id carried by a ShopPurchase action to the
 * billing manager. Whenever a purchase is reported while the shop is current, the items are
 * redrawn. The handler is added on entry and removed on exit, so a reported purchase only redraws
 * the items while the shop is current.
 */
using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.Backgammon.GameState;
using LORVIVIO.Backgammon.Scenes;
using LORVIVIO.Billing;
using LORVIVIO.StateManagement;

namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// The shop: each item's button starts its purchase, and a finished purchase refreshes the
    /// items.
    /// </summary>
    public class ShopState : CommonGameState<ShopStateController, ShopUIController>
    {
        public ShopState(BackgammonGameStateManager stateManager, BackgammonDialogStateManager dialogStateManager)
            : base(stateManager, dialogStateManager)
        {
        }

        public override string Tag
        {
            get { return Scene.Shop.ToString(); }
        }

        public override string LevelName
        {
            get { return Tag; }
        }

        private static BillingManager BillingManager
        {
            get { return Main.Instance.BillingManager; }
        }

        public override void OnEnter(BaseGameState previousState, object data)
        {
            base.OnEnter(previousState, data);
            // Drawn on entry, so items bought before the shop opened already show as owned.
            UiController.UpdateItems();
            // Removed in OnExit, so it refreshes only while the shop is shown.
            BillingManager.OnPurchased += BillingManager_OnPurchased;
        }

        public override void OnExit(BaseGameState nextState, object data)
        {
            BillingManager.OnPurchased -= BillingManager_OnPurchased;
            base.OnExit(nextState, data);
        }

        public override void OnAction(GameAction gameAction, object data)
        {
            switch (gameAction)
            {
                case GameAction.ShopPurchase:
                    // The data must be a product id string, or the cast throws. This only starts
                    // the flow; the redraw comes later from the OnPurchased handler.
                    BillingManager.Purchase((string)data);
                    break;
                case GameAction.BackButton:
                    // Back always leads to the main menu, whichever screen opened the shop.
                    ChangeState(GameStateManager.MainMenuStateInstance);
                    break;
            }
        }

        private void BillingManager_OnPurchased(object sender, BillingEventArgs e)
        {
            // Redraws all the items, whichever product the event names.
            UiController.UpdateItems();
        }
    }
}
