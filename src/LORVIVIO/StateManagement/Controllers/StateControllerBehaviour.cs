using UnityEngine;

namespace LORVIVIO.StateManagement.Controllers
{
    /// <summary>
    /// The logic-side controller a game state finds in its scene. OnUpdate is called each frame
    /// by the state while it is current.
    /// </summary>
    public class StateControllerBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        public virtual void OnUpdate()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
