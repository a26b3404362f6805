using LORVIVIO.Backgammon.DialogState;

namespace Dalmelor
{
    /// <summary>
    /// The cross-promotion dialog the main menu's Grid opens: the ready promos, or the homepage.
    /// </summary>
    public class DalmelorCrossPromoDialogState : CommonDialogState<DalmelorCrossPromoDialogController>
    {
        public DalmelorCrossPromoDialogState(BackgammonDialogStateManager stateManager) : base(stateManager)
        {
            Self = this;
        }

        /// <summary>
        /// The instance the dialog manager holds, for the dialog's controller.
        /// </summary>
        public static DalmelorCrossPromoDialogState Self { get; private set; }

        public override string DialogName
        {
            get { return "CrossPromoDialog"; }
        }

        public override void OnEnter(BaseDialogState previousState, object data)
        {
            base.OnEnter(previousState, data);
            DialogController.PrepareToShow();
        }
    }
}
