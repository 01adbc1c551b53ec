using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.IO.Encrypted;
using UTIL.Helper;
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    /// <summary>
    /// Hub between commands. It removes the finished command, then sends the next one, handles
    /// queued notifications, or completes the sequence, in that order.
    /// </summary>
    class BlueControlSendingReceivingState : ConnectedState
    {
        /// <summary>
        /// transition to send blue control 1
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_SEND_BLC = new Transition<IORouterContext>(new BlueControlSendingState(), "SendAction_BlueControl", context => CommandAvailable(context));

        private static readonly Transition<IORouterContext> TRANSITION_EVENT_RECEIVED = new Transition<IORouterContext>(BlueControlNotificationExecutionState.GlobalExecutionState, "ReceivedChunk_BlueControl");

        /// <summary>
        /// transition to first send blc state after queuing up chunk transfer
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_NOTIFICATIONS_QUEUED = new Transition<IORouterContext>(BlueControlNotificationExecutionState.GlobalExecutionState, "NotificationsQueued_BlueControl",
            context => NotificationsAvailable(context));

        /// <summary>
        /// transition to return to disconnected state
        /// </summary>
        private static readonly Transition<IORouterContext> TRANSITION_DISCONNECTED_BLC = new Transition<IORouterContext>(new BlueControlReConnectState(), "Disconnected_BlueControl");

        /// <summary>
        /// The check is true while any command remains after the finished one was removed.
        /// </summary>
        private static bool CommandAvailable(IORouterContext context)
        {
            Log.Debug($"ActionSequenceCount:{context.ActionSequence.IOCommands.Count}");
            return context.ActionSequence.IOCommands.Count > 0;
        }

        private static bool NotificationsAvailable(IORouterContext context)
        {
            Log.Debug($"NotificationSequenceCount:{context.NotificationQueue.Count}");
            return context.NotificationQueue.Count > 0;
        }

        /// <summary>
        /// Gets the Transitions
        /// </summary>
        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                // TRANSITION_SENDBL1 is the same object as TRANSITION_SEND_BLC.
                return new[]
                {
                TRANSITION_SENDBL1,
                TRANSITION_DISCONNECTED_BLC,
                TRANSITION_EVENT_RECEIVED,
                TRANSITION_NOTIFICATIONS_QUEUED
            };
            }
        }

        /// <summary>
        /// The Enter
        /// </summary>
        /// <param name="Context">The Context<see cref="IORouterContext"/></param>
        public override void Enter(IORouterContext Context)
        {
            Log.Debug("BlueControlSendingReceivingState >> Enter");

            // The head command is the one just handled. It stays at the head during sending and
            // receiving and is removed only here.
            var nextCommand = Context.ActionSequence.IOCommands.Dequeue();
            if (CommandAvailable(Context))
            {
                Context.Trigger("SendAction_BlueControl");
            }
            else if (NotificationsAvailable(Context))
            {
                Context.Trigger("NotificationsQueued_BlueControl");
            }
            else if (Context.ActionSequence.IOCommands.Count == 0)
            {
                Context.ActionSequence.dispatchSequenceComplete();
                Context.Router.NotifyFinished(IORouterResult.SUCCESS);
            }

            // Reached on every branch, once the next step has started or the router is idle
            // again.
            nextCommand?.TryTransitionToFinal(); /* set to least restrictive because action has been already successful */
        }

        /// <summary>
        /// transition to sending / recieving state for blue control 1
        /// </summary>
        public static Transition<IORouterContext> TRANSITION_SENDBL1 => TRANSITION_SEND_BLC;

        /// <summary>
        /// transition to sending / recieving state for blue control 2
        /// </summary>
        public static Transition<IORouterContext> TRANSITION_SENDBL2 => TRANSITION_SEND_BLC;
    }
}
