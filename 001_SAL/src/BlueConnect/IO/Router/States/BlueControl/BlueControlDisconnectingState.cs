/*
 * Tears down a BlueControl connection. On entry it swaps the router's receive queue and transmit
 * stream for empty placeholders, asks the device to disconnect and starts a 500 ms timer. Either
 * the device's own Disconnected_BlueControl report or the timer firing that same trigger moves the
 * machine to the final state, so a device that never confirms still finishes. Exit stops and
 * releases the timer.
 */
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    class BlueControlDisconnectingState : DisconnectingState
    {
        public static readonly BlueControlDisconnectingState Instance = new BlueControlDisconnectingState();
        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTED = new Transition<IORouterContext>(new BlueControlFinalState(), "Disconnected_BlueControl", null);

        System.Timers.Timer _disconnectingTimer;

        private System.Timers.ElapsedEventHandler _timeoutHandler;
        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new Transition<IORouterContext>[]
                {
                    TRANSITION_DISCONNECTED
                };
            }
        }
        public override void Enter(IORouterContext Context)
        {
            Log.Debug("BlueControlDisconnectingState >> Enter");
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the trigger from the
            // handler can arrive on a different thread than the one that called Enter.
            _disconnectingTimer = new System.Timers.Timer(500);
            _timeoutHandler = delegate (object sender, System.Timers.ElapsedEventArgs e)
            {
                // The handler stops and unhooks the timer itself, because Timer repeats by default
                // (AutoReset) and would otherwise fire again every 500 ms.
                _disconnectingTimer?.Stop();
                if (_disconnectingTimer != null)
                    _disconnectingTimer.Elapsed -= _timeoutHandler;
                _disconnectingTimer?.Dispose();
                Log.Debug("Disconnect Timer called");
                Context.Trigger(DisconnectTrigger);

            };
            _disconnectingTimer.Elapsed += _timeoutHandler;
            _disconnectingTimer.Start();
            Context.RegisterRxQueue(PAL.QueueHandling.NotifingQueue<System.IO.MemoryStream>.Empty);
            Context.RegisterTxStream(PAL.Streaming.NotifingStream.Emtpy);
            Context.ActionSequence.Device.Disconnect();
        }
        public override void Exit(IORouterContext Context)
        {
            Log.Debug("BlueControlDisconnectingState >> Exit");
            _disconnectingTimer?.Stop();
            if (_disconnectingTimer != null)
                _disconnectingTimer.Elapsed -= _timeoutHandler;
            _disconnectingTimer.Dispose();
            _disconnectingTimer = null;
        }

        protected override object DisconnectTrigger => "Disconnected_BlueControl";
    }
}
