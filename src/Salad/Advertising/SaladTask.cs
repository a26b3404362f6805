/*
 * A one-shot result holder. The first Finish call runs the optional callback, then records the
 * result and marks the task finished. Every later call returns at once, and the lock keeps
 * concurrent callers from both getting through.
 */
using System;

namespace Salad.Advertising
{
    public class SaladTask
    {
        private Action<bool> _onFinish;

        public bool Result { get; private set; }
        public bool Finished { get; private set; }
        private object finishLock = new object();

        public SaladTask(Action<bool> onFinish = null)
        {
            _onFinish = onFinish;
        }

        public void Finish(bool result)
        {
            lock(finishLock) {
                if(Finished)
                    return;
                // The callback runs before Result and Finished are set, so while it runs Finished
                // still reads false.
                if (_onFinish != null)
                    _onFinish(result);
                Result = result;
                Finished = true;
            }
        }
    }
}
