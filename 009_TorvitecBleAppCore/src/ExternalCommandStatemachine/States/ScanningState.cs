using System;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using UTIL.Logging;
using UTIL.StateMachine;

namespace Torvitec.BleApp.Core.ExternalCommandStatemachine.States
{
    /// <summary>
    /// Starts a device scan on entry and raises "NotFound" if no "Found" trigger arrives before the
    /// 2000 ms timer elapses.
    /// </summary>
    public class ScanningState : StateBase<ExternalCommandContextBase>
    {
        #region Static Fields
        /// <summary>
        /// On "Found" the machine moves to a new SendingState, and the transition action raises
        /// "SendAction" straight away.
        /// </summary>
        private static readonly Transition<ExternalCommandContextBase> TRANSITION_DEVICE_FOUND     = new Transition<ExternalCommandContextBase>(
                                                                                                          new SendingState(),
                                                                                                          "Found",
                                                                                                          condition: null, action: (context) => { context.Trigger("SendAction"); });

        /// <summary>
        /// Raised by TimeoutTrigger when the scan timer elapses; hands over to ReScanningState.
        /// </summary>
        private static readonly Transition<ExternalCommandContextBase> TRANSITION_DEVICE_NOT_FOUND = new Transition<ExternalCommandContextBase>(new ReScanningState(), "NotFound");
        #endregion

        #region Fields
        protected Timer _timer;
        protected ElapsedEventHandler _timeoutHandler;
        #endregion

        #region Properties

        protected override Transition<ExternalCommandContextBase>[] Transitions
        {
            get { return new[] {TRANSITION_DEVICE_FOUND, TRANSITION_DEVICE_NOT_FOUND}; }
        }
        #endregion

        public override void Enter(ExternalCommandContextBase Context)
        {
            Log.Error("test", "ScanningState >> Enter");
            base.Enter(Context);
            Task.Delay(300);
            
            try
            {
                // An exception from StartScanning does not stop Enter; the timer below is still
                // armed, so the state still ends with "NotFound".
                Context.StartScanning();
            }
            catch (Exception e)
            {
            }
            _timer = new Timer(2000);
            // The handler stops and detaches the timer before triggering, so one elapse leads to
            // one "NotFound".
            _timeoutHandler += (sender, e) =>
            {
                _timer?.Stop();
                if (_timer != null)
                {
                    _timer.Elapsed -= _timeoutHandler;
                    _timeoutHandler = null;
                }
                TimeoutTrigger(Context);
                Log.Error("test",$"{GetHashCode()}ScanningState -- ScanningTimeout Received");
               
                _timer?.Dispose();
                _timer = null;
                
            };
            _timer.Elapsed += _timeoutHandler;
            Log.Error("test", "Add TimeoutHandler");
            _timer.Start();
        }

        public override void Exit(ExternalCommandContextBase context)
        {
            base.Exit(context);
           
            // After a timeout the handler has already set _timer to null, so on that path Exit
            // neither disposes again nor calls StopScanning.
            if(_timer != null)
            {
                _timer?.Stop();
                _timer.Elapsed -= _timeoutHandler;
                _timeoutHandler = null;
                _timer?.Dispose();
                _timer          = null;
                context.StopScanning();
                Log.Error("test", "Remove TimeoutHandler");
            }
        }

        /// <summary>
        /// Virtual so a derived state can raise a different trigger on timeout.
        /// </summary>
        protected virtual void TimeoutTrigger(ExternalCommandContextBase context)
        {
            context.Trigger("NotFound");
        }
    }
}
