using LORVIVIO.Backgammon.DialogState;
using UnityEngine;

namespace LORVIVIO.Backgammon.Controller.Dialog
{
    /// <summary>
    /// The controller a dialog state finds in its dialog's scene; told when the dialog opens and
    /// before it closes.
    /// </summary>
    public class DialogController : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        public virtual void OnDialogStateEnter(BaseDialogState previousState, object data)
        {
        }

        public virtual void OnDialogStatePreExit(BaseDialogState nextState, object data)
        {
        }
    }
}
