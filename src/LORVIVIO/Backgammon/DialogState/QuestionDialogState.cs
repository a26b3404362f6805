/*
 * Fills in the question's message and button labels and remembers the screen that was current when
 * it opened. On Accept or Reject it closes and sends the matching game action to that screen;
 * other dialog actions are ignored.
 */
using LORVIVIO.Backgammon.GameState;
using UnityEngine.UI;

namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// A yes/no question. Either button closes the dialog and then raises its game action in the
    /// screen that asked.
    /// </summary>
    public class QuestionDialogState : CommonDialogState<QuestionDialogController>
    {
        private QuestionDialogData _question;
        private BaseGameState _opener;

        public QuestionDialogState(BackgammonDialogStateManager stateManager) : base(stateManager)
        {
        }

        public override string DialogName
        {
            get { return "QuestionDialog"; }
        }

        public override void OnEnter(BaseDialogState previousState, object data)
        {
            base.OnEnter(previousState, data);
            _question = (QuestionDialogData)data;
            // Captured at open, so the answer reaches the screen that asked, not whichever screen
            // is current later.
            _opener = Main.Instance.GameStateManager.CurrentState;
            DialogController.MessageText.text = _question.Message;
            DialogController.AcceptButton.GetComponentInChildren<Text>().text = _question.AcceptButtonText;
            DialogController.RejectButton.GetComponentInChildren<Text>().text = _question.RejectButtonText;
        }

        public override void OnAction(DialogAction dialogAction, object data)
        {
            if (dialogAction == DialogAction.Accept || dialogAction == DialogAction.Reject)
            {
                var action = dialogAction == DialogAction.Accept ? _question.AcceptAction : _question.RejectAction;
                // Closes before notifying, so a dialog the opener opens in response, even this
                // same question dialog, is not closed right after.
                DialogStateManager.CloseCurrentDialogIfPresent(this);
                _opener.OnAction(action, null);
            }
        }
    }
}
