using LORVIVIO.Backgammon;
using LORVIVIO.StateManagement;
using UnityEngine.UI;

namespace LORVIVIO.UI
{
    public class GameActionButton : Button
    {
        /// <summary>
        /// A click fires the action with the data to the current game state. Registering again
        /// replaces the earlier action.
        /// </summary>
        public void RegisterClick(GameAction action, object data = null)
        {
            onClick.RemoveAllListeners();
            onClick.AddListener(() => Main.Instance.GameStateManager.FireAction(action, data));
        }
    }
}
