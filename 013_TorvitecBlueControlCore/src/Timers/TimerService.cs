/*
 * Raises MinuteChanged from a thread-pool timer once a minute, starting near the next minute
 * boundary.
 */
using System;
using System.Threading;

namespace Torvitec.BlueControl.Core.Timers
{
    public class TimerService : ITimerService
    {
        private readonly Timer _timer;

        public event EventHandler MinuteChanged;

        public TimerService()
        {
            // Only whole seconds count: at 10:15:45.7 the delay is 15 s, so the first event fires
            // at about 10:16:00.7.
            TimeSpan delayTillNextMinuteChange = TimeSpan.FromSeconds(60 - DateTime.Now.Second);

            _timer = new Timer(OnTimerFires, null, delayTillNextMinuteChange, TimeSpan.FromMinutes(1));
        }

        private void OnTimerFires(object state)
        {
            MinuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
