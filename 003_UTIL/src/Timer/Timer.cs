using System;

using UTIL.DependencyService;

namespace UTIL.Timer
{
    /// <summary>
    /// Wraps the native ITimer resolved through DependencyService. RepeatCount 0 means it ticks
    /// forever; otherwise it stops after RepeatCount ticks.
    /// </summary>
    public class Timer : IDisposable
    {
        //**Events
        public event EventHandler OnTick = (a, b) => { };
        public event EventHandler OnComplete = (a, b) => { };

        //Reference to the native Implementation
        private ITimer _nativeTimer;
        //**Properties
        //convenience interface to native implementations
        public double Interval
        {
            get { return _nativeTimer.Interval; }
            set { _nativeTimer.Interval = value; }
        }
        //we keep track of the current repetitions
        public UInt32 CurrentCount { get; private set; }
        //how often the timer should be repeated (0 = infinite)
        public UInt32 RepeatCount;

        public Boolean Running { get; private set; }

        /// <summary>
        /// Resolve the native Timer on construction
        /// </summary>
        public Timer()
        {
            _nativeTimer = DependencyService.DependencyService.Get<ITimer>();

            _nativeTimer.OnElapsed += NativeTimer_OnTimerElepsed;
        }

        public Timer(double interval, UInt32 repeatCount = 0) : this()
        {
            Interval = interval;
            RepeatCount = repeatCount;
        }

        /// <summary>
        /// Quickly Create an runawkay Timer with convenience
        /// </summary>
        /// <param name="callback">The callback to be called upon</param>
        /// <param name="interval">the Interval it should elapes</param>
        /// <param name="repeatCount">how often to do it (zero for infinite)</param>
        ///
        /// <param name="autoDispose">if true the timer will be disposed when
        ///                           reaching the repeatCount and calling the last callback</param>
        public Timer(Action callback, double interval, UInt32 repeatCount = 1, Boolean autoDispose = true) : this(interval, repeatCount)
        {
            // create our notifications
            EventHandler ElapsedHandler = null;
            ElapsedHandler += (sender, e) =>
            {
                callback();
            };
            this.OnTick += ElapsedHandler;

            EventHandler completeHandler = null;
            completeHandler += (sender, e) =>
            {
                this.OnTick -= ElapsedHandler;
                this.OnComplete -= completeHandler;

                //if we want to automatically dispose
                if (autoDispose)
                {
                    this.Dispose();
                }
            };
            this.OnComplete += completeHandler;
        }

        /// <summary>
        /// Convenience for setting Interval and start a timer
        /// </summary>
        /// <param name="interval">The interval</param>
        public void Start(double interval)
        {
            Interval = interval;
            Start();
        }

        /// <summary>
        /// Start a Timer
        /// </summary>
        public void Start()
        {
            _nativeTimer.Start();
            Running = true;
        }

        /// <summary>
        /// Stop a Timer
        /// </summary>
        public void Stop()
        {
            // CurrentCount is reset on every Stop, so a restart counts from zero again.
            if (_nativeTimer != null)
            {
                _nativeTimer.Stop();
            }
            Running = false;
            CurrentCount = 0;
        }


        /// <summary>
        /// Dispose the timer by removing the native event
        /// </summary>
        public void Dispose()
        {
            //release our nativeTimer       
            if (_nativeTimer != null)
            {
                _nativeTimer.OnElapsed -= NativeTimer_OnTimerElepsed;
                Stop();
                (_nativeTimer as IDisposable)?.Dispose();
            }
        }

        //**Private Methods
        private void NativeTimer_OnTimerElepsed(object sender, EventArgs e)
        {
            CurrentCount++;
            // With RepeatCount 3 the ticks go 1 and 2 to OnTick only; on tick 3 the timer stops
            // first and then OnTick and OnComplete fire, so handlers see CurrentCount 0.
            if (CurrentCount >= RepeatCount && RepeatCount!= 0)
            {
                //stop and callback
                Stop();
                OnTick(this, EventArgs.Empty);
                OnComplete(this, EventArgs.Empty);
            } else
            {
                OnTick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resolves a native timer but never subscribes to it, so it never raises OnTick or
        /// OnComplete.
        /// </summary>
        public static readonly Timer Empty = new(true);
        private Timer(Boolean Empty) {
			_nativeTimer = DependencyService.DependencyService.Get<ITimer>();
		}
	}
}
