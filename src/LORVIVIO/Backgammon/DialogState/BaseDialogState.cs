using LORVIVIO.StateManagement.DialogStateManagement;
using LORVIVIO.StateManagement.States;
using UnityEngine.SceneManagement;

namespace LORVIVIO.Backgammon.DialogState
{
    /// <summary>
    /// A dialog over the current screen. Its scene, named by DialogName, is loaded on top of the
    /// screen's level while it is open.
    /// </summary>
    public abstract class BaseDialogState : IState<BaseDialogState>, IDialogState
    {
        protected BaseDialogState(BackgammonDialogStateManager stateManager)
        {
            DialogStateManager = stateManager;
        }

        public BackgammonDialogStateManager DialogStateManager { get; private set; }

        public abstract string DialogName { get; }

        public virtual void OnEnter(BaseDialogState previousState, object data)
        {
            SceneManager.LoadScene(DialogName, LoadSceneMode.Additive);
        }

        public virtual void OnExit(BaseDialogState nextState, object data)
        {
            SceneManager.UnloadSceneAsync(DialogName);
        }

        public virtual void OnAction(DialogAction dialogAction, object data)
        {
        }

        public virtual bool CanOpen()
        {
            return true;
        }

        /// <summary>
        /// Whether the dialog closes when the screen changes.
        /// </summary>
        public virtual bool AutoClear()
        {
            return true;
        }

        public virtual bool BlockOtherDialogs(IDialogState dialogState)
        {
            return false;
        }
    }
}
