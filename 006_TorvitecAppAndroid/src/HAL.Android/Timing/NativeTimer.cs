using System;
using UTIL.DependencyService;
using ITimer = UTIL.Timer.ITimer;

namespace HAL.Android.Timing
{
    /// <summary>
    /// The platform timer behind UTIL.Timer.Timer. Registered per instance (not as singleton),
    /// since every UTIL timer subscribes to a native timer of its own.
    /// </summary>
    public class NativeTimer : ITimer
    {
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();

        public static void RegisterDependency()
        {
            DependencyService.Register<ITimer, NativeTimer>();
        }

        public NativeTimer()
        {
            _timer.Elapsed += (sender, e) => OnElapsed(this, EventArgs.Empty);
        }

        public event EventHandler OnElapsed = delegate { };

        public bool AutoReset
        {
            get { return _timer.AutoReset; }
            set { _timer.AutoReset = value; }
        }

        public double Interval
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }

        /// <summary>
        /// A running timer starts counting its interval anew.
        /// </summary>
        public void Start()
        {
            _timer.Stop();
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
