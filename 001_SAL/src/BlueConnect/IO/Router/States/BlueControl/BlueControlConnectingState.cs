/*
 * Runs one BlueControl connection attempt: on entry it resets the sequence number and then waits
 * for the device to report its receive side, its transmit side, a failure or a timeout. The two
 * connected transitions share a guard, so the state moves on only once both the receive queue and
 * the transmit stream are real, whichever report comes last. A failed attempt either returns to
 * the disconnected state, whose re-trigger starts a new connect, or ends in the final state with
 * FAILED_TO_CONNECT, depending on the shared retry counter. A timeout goes to the disconnecting
 * state and reports the whole sequence as failed.
 */
using System.IO;
using PAL.QueueHandling;
using PAL.Streaming;
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    class BlueControlConnectingState : ConnectingState
    {
        /// <summary>
        /// The action fires Connect_BlueControl right away, so the disconnected state at once
        /// starts a new connect attempt.
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_FAILED_RETRY_BLC =
            new Transition<IORouterContext>(new BlueControlDisconnectedState(), "ConnectFailed_BlueControl", (context) => { return ShouldRetry(context); }, context => { context.Trigger("Connect_BlueControl"); });

        private static readonly Transition<IORouterContext> TRANSITION_FAILED_CANCEL_BLC =
            new Transition<IORouterContext>(new BlueControlFinalState(), "ConnectFailed_BlueControl", (context) => { return !ShouldRetry(context); }, context => { context.Result = IORouterResult.FAILED_TO_CONNECT; });

        private static readonly Transition<IORouterContext> TRANSITION_CONNECTED_RX_BLC = new Transition<IORouterContext>(new BlueControlConnectedState(), "RX_Connected_BlueControl", ConnectionComplete);
        private static readonly Transition<IORouterContext> TRANSITION_CONNECTED_TX_BLC = new Transition<IORouterContext>(new BlueControlConnectedState(), "TX_Connected_BlueControl", ConnectionComplete);
        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTED_BLC = new Transition<IORouterContext>(new BlueControlReConnectState(), "Disconnected_BlueControl");
        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTING_BLC =
            new Transition<IORouterContext>(BlueControlDisconnectingState.Instance, "ConnectionTimeout_BlueControl", null, context => {
                context.Result = IORouterResult.FAILED_TO_CONNECT;
                context.ActionSequence.dispatchSequenceFailed(context.Result);
                });


        /// <summary>
        /// Post-increment: the value is compared before it grows, so the guard passes while
        /// ConnectionRetries is 0 or 1 and fails from 2 on, and every evaluation counts as one
        /// attempt.
        /// </summary>
        private static bool ShouldRetry(IORouterContext context)
        {
            return context.ConnectionRetries ++ < 2;
        }

        private static bool ConnectionComplete(IORouterContext context)
        {
            // The Empty placeholders mean "not yet available", so this is true only once both the
            // receive queue and the transmit stream on the device are real objects.
            return context.ActionSequence.Device.RxQueue != NotifingQueue<MemoryStream>.Empty && context.ActionSequence.Device.TxStream != NotifingStream.Emtpy;
        }

        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new Transition<IORouterContext>[]
                {
                    TRANSITION_FAILED_RETRY_BLC,
                    TRANSITION_FAILED_CANCEL_BLC,
                    TRANSITION_CONNECTED_RX_BLC,
                    TRANSITION_CONNECTED_TX_BLC,
                    TRANSITION_DISCONNECTED_BLC,
                    TRANSITION_DISCONNECTING_BLC

                };
            }
        }

        public override void Enter(IORouterContext Context)
        {
            Log.Debug("BlueControlConnectingState >> Enter");
            Context.SystemCache.SequenceNumber = 0;
            base.Enter(Context);
        }

        public override void Exit(IORouterContext Context)
        {
            base.Exit(Context);
        }

        /// <summary>
        /// Gives the BlueControl trigger name, so a timeout matches TRANSITION_DISCONNECTING_BLC.
        /// </summary>
        protected override void TimeoutTrigger(IORouterContext Context) => Context.Trigger("ConnectionTimeout_BlueControl");
    }
}
