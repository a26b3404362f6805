using UnityEngine;

namespace LORVIVIO.StateManagement.Controllers
{
    /// <summary>
    /// The UI-side controller a game state finds in its scene. OnUpdate is called each frame by
    /// the state while it is current.
    /// </summary>
    public class StateControllerUiBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        public virtual void OnUpdate()
        {
        }
    }
}
