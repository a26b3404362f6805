using LORVIVIO.StateManagement;

namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// What the question dialog asks, and the game actions its two buttons raise in the state
    /// that opened it.
    /// </summary>
    public class QuestionDialogData
    {
        public string Message { get; set; }

        public string AcceptButtonText { get; set; }

        public string RejectButtonText { get; set; }

        public GameAction AcceptAction { get; set; }

        public GameAction RejectAction { get; set; }
    }
}
