/*
 * The base state loads the dialog's scene, then the controller of the given type is found and told
 * of enter and pre-exit. On exit the controller is told before the base unloads the scene.
 */
using LORVIVIO.Backgammon.Controller.Dialog;
using UnityEngine;

namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// A dialog state driven by the controller its scene holds.
    /// </summary>
    public abstract class CommonDialogState<TDialogController> : BaseDialogState
        where TDialogController : DialogController
    {
        protected CommonDialogState(BackgammonDialogStateManager stateManager) : base(stateManager)
        {
        }

        public TDialogController DialogController { get; private set; }

        public override void OnEnter(BaseDialogState previousState, object data)
        {
            base.OnEnter(previousState, data);
            // Stays null when no such controller is loaded, and then both notifications are
            // skipped.
            DialogController = Object.FindObjectOfType<TDialogController>();
            if (DialogController != null)
            {
                DialogController.OnDialogStateEnter(previousState, data);
            }
        }

        public override void OnExit(BaseDialogState nextState, object data)
        {
            if (DialogController != null)
            {
                DialogController.OnDialogStatePreExit(nextState, data);
            }
            base.OnExit(nextState, data);
        }
    }
}
