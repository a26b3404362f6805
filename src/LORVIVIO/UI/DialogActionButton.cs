using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.DialogState;
using UnityEngine.UI;

namespace LORVIVIO.UI
{
    public class DialogActionButton : Button
    {
        /// <summary>
        /// A click fires the action to the current dialog. Registering again replaces the earlier
        /// action.
        /// </summary>
        public void RegisterClick(DialogAction action)
        {
            onClick.RemoveAllListeners();
            onClick.AddListener(() => Main.Instance.DialogStateManager.FireAction(action));
        }
    }
}
