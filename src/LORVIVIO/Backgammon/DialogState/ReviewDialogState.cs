using Dalmelor;
using UnityEngine;

namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// Asks for a review. Yes opens the game's page in the phone's store; either answer closes it.
    /// </summary>
    public class ReviewDialogState : CommonDialogState<ReviewDialogController>
    {
        public ReviewDialogState(BackgammonDialogStateManager stateManager) : base(stateManager)
        {
        }

        public override string DialogName
        {
            get { return "ReviewDialog"; }
        }

        public override void OnAction(DialogAction dialogAction, object data)
        {
            if (dialogAction == DialogAction.Review)
            {
                DalmelorLib.DetectAndLaunchStore(Application.identifier);
            }
            if (dialogAction == DialogAction.Review || dialogAction == DialogAction.BackButton)
            {
                DialogStateManager.CloseCurrentDialogIfPresent(this);
            }
        }
    }
}
