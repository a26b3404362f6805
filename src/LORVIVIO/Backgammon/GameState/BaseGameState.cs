using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.States;
using UnityEngine.SceneManagement;

namespace LORVIVIO.Backgammon.GameState
{
    /// <summary>
    /// A screen of the game. Entering it loads its level, the scene that holds its controllers.
    /// </summary>
    public abstract class BaseGameState : IState<BaseGameState>
    {
        public abstract string Tag { get; }

        public abstract string LevelName { get; }

        public virtual void OnEnter(BaseGameState previousState, object data)
        {
            SceneManager.LoadScene(LevelName);
        }

        public virtual void OnExit(BaseGameState nextState, object data)
        {
        }

        /// <summary>
        /// Actions a state does not handle end here and are ignored.
        /// </summary>
        public virtual void OnAction(GameAction gameAction, object data)
        {
        }

        /// <summary>
        /// Called each frame while this state is current.
        /// </summary>
        public virtual void Update()
        {
        }
    }
}
