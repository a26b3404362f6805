using UnityEngine.EventSystems;

namespace LORVIVIO.UI
{
    public class TouchEventSystem : EventSystem
    {
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Drops the object the current touch has selected, so a touch begun on one screen does
        /// not act on the next.
        /// </summary>
        public static void ClearPointerData()
        {
            if (current != null)
            {
                current.SetSelectedGameObject(null);
            }
        }
    }
}
