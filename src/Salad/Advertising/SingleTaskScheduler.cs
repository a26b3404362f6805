/*
 * Holds at most one pending action and runs it once, after the gameTime values passed to Update
 * have used up its wait. Scheduling again replaces both the action and the countdown, dropping any
 * action not yet run.
 */
using System;
using Salad.Advertising;
using Salad.Advertising.IronSource;
using Salad.Advertising.Leadbolt;
using Dalmelor.Mediation;

namespace Salad.Advertising
{
    public class SingleTaskScheduler
    {
        private float _timeUntilTriggerInSeconds;
        private Action _task;

        public SingleTaskScheduler()
        {
        }

        public void ScheduleSingleShotTask(System.Action task, float waitTimeInSeconds)
        {
            _timeUntilTriggerInSeconds = waitTimeInSeconds;
            _task = task;
        }

        public void Update(float gameTime)
        {
            // The countdown keeps falling after the task has run or when none is set; only the
            // null check stops a second run. With a wait of 2 and updates of 0.5, the task runs on
            // the fourth Update.
            _timeUntilTriggerInSeconds -= gameTime;
            if (_task != null && _timeUntilTriggerInSeconds <= 0.0f && _task != null)
            {
                _task();
                _task = null;
            }
        }
    }
}
