/*
 * Waits for the device's answer after a BlueControl command was sent, guarded by a receive
 * watchdog that is started on every entry. An incoming chunk moves to the shared notification
 * execution state, which returns to a fresh receiving state while more chunks are due, and so
 * starts a new watchdog each time. If the watchdog completes first, its handler reports the
 * timeout on the head command and triggers either the disconnect or the timeout transition. The
 * timeout transition records FAILED_REC_TIMEOUT, notifies the router and empties the command list.
 */
using SAL.BlueConnect.API.Devices;
using System;
using System.Linq;
using UTIL.Extensions;
using UTIL.Helper;
using UTIL.Logging;
using UTIL.StateMachine;
using UTIL.StateReportHandling;
using UTIL.Timer;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    class BlueControlReceivingState : ReceivingState
    {
        private Transition<IORouterContext>[] _Transitions;

        /// <summary>
        /// Gets the Transitions
        /// </summary>
        protected override Transition<IORouterContext>[] Transitions { get => _Transitions; }

        /// <summary>
        /// The ReceiveTimer
        /// </summary>
        private Timer ReceiveTimer = Timer.Empty;

        private EventHandler _timeoutHandler;

        public BlueControlReceivingState()
        {
            _Transitions = new Transition<IORouterContext>[]
            {
                new Transition<IORouterContext>(BlueControlNotificationExecutionState.GlobalExecutionState, "ReceivedChunk_BlueControl"),
                new Transition<IORouterContext>(new BlueControlSendingReceivingState(), "ReceiveTimeout_BlueControl", null, context =>
                {
                    context.Result = IORouterResult.FAILED_REC_TIMEOUT;

                    context.Router.NotifyAction(context.Result);

                    // Clearing drops every pending command of the sequence, not only the one that
                    // timed out.
                    if (context.ActionSequence.IOCommands.Count > 0)
                    {
                        context.ActionSequence.IOCommands.Clear();
                    }
                }),
                new Transition<IORouterContext>(new BlueControlSendingReceivingState(), "ReceiveAbort_BlueControl", null, context =>
                {
                    context.Result = IORouterResult.FAILED_ACTION_SEQ;
                }),
                new Transition<IORouterContext>(new BlueControlDisconnectingState(), "Disconnected_BlueControl")
            };
        }

        /// <summary>
        /// buffered chunks
        /// </summary>
        private System.IO.MemoryStream buffer = new System.IO.MemoryStream();

        /// <summary>
        /// Contains next notification ioid
        /// </summary>
        private byte ioId;

        /// <summary>
        /// Contains next notification length
        /// </summary>
        private ushort notificationLength;

        /// <summary>
        /// The Enter
        /// </summary>
        /// <param name="Context">The Context<see cref="IORouterContext"/></param>
        public override void Enter(IORouterContext Context)
        {
            Log.Debug("BlueControlReceivingState >> Enter");

            // A new timer is created on each entry. Exit stops it, unsubscribes, disposes it and
            // restores Timer.Empty, so leaving the state before it fires cancels the timeout.
            ReceiveTimer = new Timer(5000, 1);
            _timeoutHandler = (object sender, EventArgs e) =>
            {
                Log.Debug("Receive Timeout");

                // The handler detaches itself and disposes the timer before triggering, because
                // the trigger leaves this state.
                ReceiveTimer.Stop();
                ReceiveTimer.OnComplete -= _timeoutHandler;
                ReceiveTimer.Dispose();

                // A timeout while the head command is BLUECONTROL_SET_UUID is handled as a lost
                // connection: the disconnected transition is taken and error 301 is reported
                // instead of 302.
                if (Context.ActionSequence.IOCommands.Count > 0 &&
                    Context.ActionSequence.IOCommands[0].Command.Action ==
                    DeviceAction.BLUECONTROL_SET_UUID)
                {
                    Context.Trigger("Disconnected_BlueControl");

                    Context.ActionSequence.IOCommands.FirstOrDefault()?.TransitionToError(
                        new ErrorReport(301, IntExtensions.GetDescription(301))); /* 301: receive timeout transitioning to disconnecting state for action ble_set_uuid */
                    return;
                }

                var timedOutCommand = Context.ActionSequence.IOCommands.FirstOrDefault();
                Context.Trigger("ReceiveTimeout_BlueControl");

                // The trigger's transition empties the command list, so the timed-out command is
                // reported here.
                timedOutCommand?.TransitionToError(
                        new ErrorReport(302, IntExtensions.GetDescription(302))); /* 302: receive timeout */
                // After its error report the command is moved to its final state, a step the
                // SET_UUID path does not take.
                timedOutCommand?.TryTransitionToFinal();
            };
            ReceiveTimer.OnComplete += _timeoutHandler;
            ReceiveTimer.Start();
        }

        /// <summary>
        /// The Exit
        /// </summary>
        /// <param name="Context">The Context<see cref="IORouterContext"/></param>
        public override void Exit(IORouterContext Context)
        {
            Log.Debug("BlueControlReceivingState >> Exit");

            ReceiveTimer.Stop();
            ReceiveTimer.OnComplete -= _timeoutHandler;
            ReceiveTimer.Dispose();
            ReceiveTimer = Timer.Empty;
        }
    }
}
