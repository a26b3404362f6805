using UnityEngine;

namespace LORVIVIO.Input
{
    /// <summary>
    /// A touch as handed to a TouchController.
    /// </summary>
    public class TouchWrapper
    {
        public TouchWrapper(Touch touch)
        {
            Touch = touch;
        }

        public Touch Touch { get; private set; }
    }
}
