/*
 * Sends the head command of the action sequence to the device and arms a send watchdog. Enter
 * marks the command in progress, increments the cached sequence number, looks up the IO service
 * for the command's action and writes the command, asynchronously when the service is an
 * EncryptedIO. A completed watchdog fires SendFailed, which re-enters a new sending state while
 * ShouldRetry allows it, and otherwise moves to disconnecting with FAILED_TO_SEND. SendSuccess
 * leads to a receiving state.
 */
using System;
using UTIL.Helper;
using UTIL.Logging;
using UTIL.StateMachine;
using UTIL.Timer;
using PAL.RemoteDevices;
using SAL.BlueConnect.IO.Encrypted;
using SAL.BlueConnect.API.Devices;

namespace SAL.BlueConnect.IO.Router.States.BlueControl
{
    class BlueControlSendingState : SendingState
    {
        /// <summary>
        /// Being virtual, this lets a derived state supply its own disconnect transition. By
        /// default it returns the shared static one that leads to the reconnect state.
        /// </summary>
        protected virtual Transition<IORouterContext> TRANSITION_DISCONNECTED_BLC => _transitionDisconnected;

        /// <summary>
        /// The TransitionDisconnectedBLC
        /// </summary>
        private static Transition<IORouterContext> _transitionDisconnected = new Transition<IORouterContext>(new BlueControlReConnectState(), "Disconnected_BlueControl");

        /// <summary>
        ///  transition to success state for blue control command
        /// </summary>
        protected static readonly Transition<IORouterContext> TRANSITION_SUCCESS_BLC = new Transition<IORouterContext>(new BlueControlReceivingState(), "SendSuccess_BlueControl");

        /// <summary>
        /// transition to failed/retry state for blue control command
        /// </summary>
        protected static readonly Transition<IORouterContext> TRANSITION_FAILED_RETRY_BLC = new Transition<IORouterContext>(new BlueControlSendingState(), "SendFailed_BlueControl", ShouldRetry);

        /// <summary>
        /// transition to failed/cancel state for blue control command
        /// </summary>
        protected static readonly Transition<IORouterContext> TRANSITION_FAILED_CANCEL_BLC = new Transition<IORouterContext>(new BlueControlDisconnectingState(), "SendFailed_BlueControl",
            context => !ShouldRetry(context), context =>
            {
                context.Result = IORouterResult.FAILED_TO_SEND;
            });

        /// <summary>
        /// transition to send timeout/retry for blue control command
        /// </summary>
        protected static readonly Transition<IORouterContext> TRANSITION_TIMEOUT_BLC = new Transition<IORouterContext>(new BlueControlSendingState(), "SendTimeout_BlueControl", ShouldRetry);

        /// <summary>
        /// transition to disconnect to star retry loop
        /// </summary>
        protected static readonly Transition<IORouterContext> TRANSITION_DISCONNECT_BLC = new Transition<IORouterContext>(new BlueControlDisconnectingState(), "Disconnect_BlueControl");

        /// <summary>
        /// check if command shoud be send again after mac header only write. transition will be successfull on last attempt
        /// </summary>
        /// <returns></returns>
        private static bool ShouldRetry(IORouterContext context)
        {
            // This is a post-increment. With SendingRetries starting at 0, calls return true,
            // true, then false from the third call on. Both SendFailed guards call it, so every
            // guard evaluation advances the counter.
            return (context.SendingRetries++ < 2);
        }

        /// <summary>
        /// Gets the Transitions
        /// </summary>
        protected override Transition<IORouterContext>[] Transitions => new[]
        {
            TRANSITION_SUCCESS_BLC,
            TRANSITION_FAILED_RETRY_BLC,
            TRANSITION_FAILED_CANCEL_BLC,
            TRANSITION_TIMEOUT_BLC,
            TRANSITION_DISCONNECTED_BLC,
            TRANSITION_DISCONNECT_BLC
        };

        /// <summary>
        /// The Enter
        /// </summary>
        /// <param name="Context">The Context<see cref="IORouterContext"/></param>
        public override void Enter(IORouterContext Context)
        {
            Log.Debug("BlueControlSendingState >> Enter");

            var remoteDevice = Context.ActionSequence.Device;
            // Index 0 is the command being sent. It stays at the head of the list until the
            // sending/receiving state dequeues it.
            var actionCommand = Context.ActionSequence.IOCommands[0];
            actionCommand.TransitionToInProgress();

            Context.SystemCache.SequenceNumber++;

            var action = actionCommand.Command.Action;

            // SET_UUID triggers success straight away and starts the device's RxQueue updates.
            // Execution still continues below, so the watchdog is armed and the notification is
            // written as for any other action.
            if (action == DeviceAction.BLUECONTROL_SET_UUID)
            {
                Context.Trigger("SendSuccess_BlueControl");
                Context.ActionSequence.Device.RxQueue.StartUpdates();
            }

            // DISABLE_NOTIFICATIONS triggers the disconnect transition and likewise still falls
            // through to the watchdog and the write.
            if (action == DeviceAction.BLUECONTROL_DISABLE_NOTIFICATIONS)
            {
                Context.Trigger("Disconnect_BlueControl");
            }

            var io = Context.Router.IoServiceByAction(action);

            initWatchdog(Context);
            Log.Debug($"Sending Action: {action}");

            if (io is EncryptedIO)
                io.WriteNotificationAsync(remoteDevice, remoteDevice.TxStream, action, actionCommand.Command);
            else
                io.WriteNotification(remoteDevice, remoteDevice.TxStream, action, actionCommand.Command);

            Log.Debug("Notification geschrieben:");
        }

        protected override void initWatchdog(IORouterContext Context)
        {
            // Each call replaces SendTimer and _timeoutHandler. On completion the handler detaches
            // and disposes the timer, then fires SendFailed, so a send timeout takes the same
            // retry-or-cancel path as a failed send.
            SendTimer = new Timer(5000, 1);
            _timeoutHandler = (object sender, EventArgs e) =>
            {
                SendTimer.OnComplete -= _timeoutHandler;
                SendTimer.Stop();
                SendTimer.Dispose();

                Context.Trigger("SendFailed_BlueControl");
            };
            SendTimer.OnComplete += _timeoutHandler;
            SendTimer.Start();
        }
    }
}
