using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.Controllers;
using UnityEngine;

namespace LORVIVIO.Backgammon.GameState
{
    /// <summary>
    /// A game state driven by the two controllers its scene holds.
    /// </summary>
    public abstract class CommonGameState<TStateController, TUiController> : BaseGameState
        where TStateController : StateControllerBehaviour
        where TUiController : StateControllerUiBehaviour
    {
        protected CommonGameState(BackgammonGameStateManager stateManager, BackgammonDialogStateManager dialogStateManager)
        {
            GameStateManager = stateManager;
            DialogStateManager = dialogStateManager;
        }

        public BackgammonGameStateManager GameStateManager { get; private set; }

        public BackgammonDialogStateManager DialogStateManager { get; private set; }

        public TStateController StateController { get; private set; }

        public TUiController UiController { get; private set; }

        /// <summary>
        /// Loads the level, then takes its controllers, which are awake by then.
        /// </summary>
        public override void OnEnter(BaseGameState previousState, object data)
        {
            base.OnEnter(previousState, data);
            StateController = Object.FindObjectOfType<TStateController>();
            UiController = Object.FindObjectOfType<TUiController>();
        }

        public override void Update()
        {
            if (StateController != null)
            {
                StateController.OnUpdate();
            }
            if (UiController != null)
            {
                UiController.OnUpdate();
            }
        }

        public void ChangeState(BaseGameState state, object data = null)
        {
            GameStateManager.ChangeState(state, data);
        }

        /// <summary>
        /// Opens the question dialog with the message and the buttons' text keys; its buttons
        /// raise the actions in this state.
        /// </summary>
        protected void Ask(string message, string acceptKey, string rejectKey, GameAction acceptAction, GameAction rejectAction)
        {
            DialogStateManager.OpenDialog(DialogStateManager.QuestionDialog, new QuestionDialogData
            {
                Message = message,
                AcceptButtonText = LORVIVIOLocalization.GetLocalizedText(acceptKey),
                RejectButtonText = LORVIVIOLocalization.GetLocalizedText(rejectKey),
                AcceptAction = acceptAction,
                RejectAction = rejectAction
            });
        }
    }
}
