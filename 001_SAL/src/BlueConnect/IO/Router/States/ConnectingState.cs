/*
 * Connecting state of the IO router. It waits for the device to report both its receive queue and
 * its transmit stream ready, retries failed connects up to a limit, and gives up after a fixed
 * timeout. On entry it starts a System.Timers.Timer set to CONNECTION_TIMEOUT. If the timer
 * elapses first, a ConnectionTimeout trigger marks the head command as failed, reports the
 * sequence failure and moves to DisconnectingState. Exit stops and disposes the timer, so leaving
 * by any transition cancels the timeout.
 */
using System.IO;
using System.Linq;
using System.Timers;
using PAL.QueueHandling;
using PAL.Streaming;
using UTIL.Extensions;
using UTIL.Helper;
using UTIL.Logging;
using UTIL.StateMachine;
using UTIL.StateReportHandling;
using Timer = System.Timers.Timer;

namespace SAL.BlueConnect.IO.Router.States
{
    internal class ConnectingState : StateBase<IORouterContext>
    {
        public static readonly ConnectingState Instance = new ConnectingState();

        protected Timer _timer;
        protected ElapsedEventHandler _timeoutHandler;

        /// <summary>
        /// Within the retry limit, a ConnectFailed trigger moves to a new DisconnectedState and
        /// fires Connect. DisconnectedState's transition for Connect calls Device.Connect and leads
        /// back to ConnectingState.
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_FAILED_RETRY = new Transition<IORouterContext>(
            new DisconnectedState(), "ConnectFailed", context => (ShouldRetry(context)),
            context => context.Trigger(IORouterContext.TRIGGER_CONNECT));

        private static readonly Transition<IORouterContext> TRANSITION_FAILED_CANCEL = new Transition<IORouterContext>(
            new FinalState(), "ConnectFailed", context => !(ShouldRetry(context)),
            context => context.Result = IORouterResult.FAILED_TO_CONNECT);

        private static readonly Transition<IORouterContext> TRANSITION_CONNECTED_RX = new Transition<IORouterContext>(
            new ConnectedState(), "RX_Connected", context => (ConnectionComplete(context)));

        private static readonly Transition<IORouterContext> TRANSITION_CONNECTED_TX = new Transition<IORouterContext>(
            new ConnectedState(), "TX_Connected", context => (ConnectionComplete(context)));

        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTED =
            new Transition<IORouterContext>(new ReConnectState(), "Disconnected");

        /// <summary>
        /// The head command, if there is one, gets error report 202, and the sequence is told it
        /// failed with FAILED_TO_CONNECT.
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTING =
            new Transition<IORouterContext>(DisconnectingState.Instance, IORouterContext.TRIGGER_CONNECTION_TIMEOUT,
                null, context => {
                    context.Result = IORouterResult.FAILED_TO_CONNECT;
                    context.ActionSequence.IOCommands.FirstOrDefault()?.TransitionToError(new ErrorReport(202,
                        202.GetDescription()));
                    context.ActionSequence.dispatchSequenceFailed(context.Result);
                }
            );

        /// <summary>
        /// The count is compared before it is incremented. With MAX_RETRIES_CONNECT at 2: 0 returns
        /// true and leaves 1, 1 returns true and leaves 2, and 2 returns false and leaves 3. Every
        /// call increments, whatever it returns.
        /// </summary>
        private static bool ShouldRetry(IORouterContext context)
        {
            return context.ConnectionRetries++ < IORouterContext.MAX_RETRIES_CONNECT;
        }

        /// <summary>
        /// RX_Connected and TX_Connected share this guard. Whichever event arrives first finds one
        /// side still Empty, so its transition does not apply; the second finds both set and moves
        /// to ConnectedState.
        /// </summary>
        private static bool ConnectionComplete(IORouterContext context)
        {
            return context.ActionSequence.Device.RxQueue != NotifingQueue<MemoryStream>.Empty &&
                   context.ActionSequence.Device.TxStream != NotifingStream.Emtpy;
        }

        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new[] {
                    TRANSITION_FAILED_RETRY, TRANSITION_FAILED_CANCEL,
                    TRANSITION_CONNECTED_RX, TRANSITION_CONNECTED_TX,
                    TRANSITION_DISCONNECTED, TRANSITION_DISCONNECTING
                };
            }
        }

        public override void Enter(IORouterContext Context)
        {
            base.Enter(Context);

            // A fresh timer is created on each entry. System.Timers.Timer repeats by default,
            // which is why the handler stops it before firing the trigger.
            _timer = new Timer(IORouterContext.CONNECTION_TIMEOUT);
            Log.Debug("ConnectingState >> Enter");    
            // This runs on a thread-pool thread, not the thread that entered the state. It
            // detaches itself and clears _timeoutHandler before triggering, then disposes the
            // timer. The null-conditional calls cover _timer having been set to null by Exit.
            _timeoutHandler += (sender, e) =>
            {
                _timer?.Stop();
                
                if (_timer != null)
                {
                    _timer.Elapsed -= _timeoutHandler;
                    _timeoutHandler = null;
                }
                
                TimeoutTrigger(Context);


                Log.Debug($"{GetHashCode()}ConnectingState -- ConnectionTimeout Received");
                _timer?.Dispose();
                _timer = null;
            };
            _timer.Elapsed += _timeoutHandler;
            Log.Debug("Add TimeoutHandler");
            _timer.Start();
        }

        public override void Exit(IORouterContext Context)
        {
            base.Exit(Context);

            // There is nothing to clean up if the timeout handler has already disposed of the
            // timer.
            if (_timer == null) return;
            _timer?.Stop();
            _timer.Elapsed -= _timeoutHandler;
            _timeoutHandler = null;
            _timer?.Dispose();
            _timer = null;
            Log.Debug("Remove TimeoutHandler");
        }

        /// <summary>
        /// This is virtual, so a derived state can raise its own timeout trigger instead.
        /// </summary>
        protected virtual void TimeoutTrigger(IORouterContext Context)
        {
                Context.Trigger(IORouterContext.TRIGGER_CONNECTION_TIMEOUT);
        }
    }
}
