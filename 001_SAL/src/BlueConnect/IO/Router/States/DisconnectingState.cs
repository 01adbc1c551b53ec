/*
 * Disconnecting state of the IO router. On entry it asks the device to disconnect, detaches the
 * context from the device's receive queue and transmit stream by registering the Empty
 * placeholders, and starts a timer of 1000. Either the device's Disconnected event or the timer's
 * completion raises the Disconnected trigger and moves to FinalState. Exit stops and resets the
 * timer so it cannot fire after the state is left.
 */
using System;
using PAL.QueueHandling;
using PAL.Streaming;
using UTIL.Logging;
using UTIL.StateMachine;
using UTIL.Timer;

namespace SAL.BlueConnect.IO.Router.States
{
    internal class DisconnectingState : StateBase<IORouterContext>
    {
        public static readonly DisconnectingState Instance = new DisconnectingState();

        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTED =
            new Transition<IORouterContext>(new FinalState(), IORouterContext.TRIGGER_DISCONNECTED);

        private EventHandler _timeoutHandler;

        protected override Transition<IORouterContext>[] Transitions
        {
            get { return new[] {TRANSITION_DISCONNECTED}; }
        }

        private Timer _disconnectingTimer = Timer.Empty;

        public override void Enter(IORouterContext Context)
        {
            Log.Debug("Disconnecting >> Enter");
            Context.ActionSequence.Device.Disconnect();
            // Registering the placeholders stops late sent or received events from the old queue
            // and stream from raising triggers.
            Context.RegisterRxQueue(NotifingQueue<System.IO.MemoryStream>.Empty);
            Context.RegisterTxStream(NotifingStream.Emtpy);

            _disconnectingTimer = new Timer(1000);
            _timeoutHandler = (sender, e) =>
            {
                _disconnectingTimer?.Stop();
                if (_disconnectingTimer != null)
                    _disconnectingTimer.OnComplete -= _timeoutHandler;
                _disconnectingTimer?.Dispose();
                Log.Debug("Disconnect Timer called");
                // DisconnectTrigger defaults to Disconnected, which matches
                // TRANSITION_DISCONNECTED.
                Context.Trigger(DisconnectTrigger);
            };
            _disconnectingTimer.OnComplete += _timeoutHandler;
            _disconnectingTimer.Start();
        }

        public override void Exit(IORouterContext Context)
        {
            Log.Debug("DisconnectingState >> Exit");
            _disconnectingTimer?.Stop();
            if (_disconnectingTimer != null)
                _disconnectingTimer.OnComplete -= _timeoutHandler;
            _disconnectingTimer?.Dispose();
            // This resets the field to the Empty timer, its initial value.
            _disconnectingTimer = Timer.Empty;
        }

        protected virtual Object DisconnectTrigger => IORouterContext.TRIGGER_DISCONNECTED;
    }
}
