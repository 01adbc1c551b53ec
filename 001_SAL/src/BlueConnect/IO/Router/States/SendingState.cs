/*
 * Sends the first IO command of the action sequence and waits for the result. Enter marks the
 * command in progress, finds the IO service for its action and writes the notification to the
 * device's transmit stream, asynchronously for encrypted services. A watchdog timer triggers
 * SendFailed unless the state is left first. SendFailed retries in a new sending state until the
 * shared retry counter runs out, then goes to disconnecting with FAILED_TO_SEND; a disconnect
 * leads to ReConnectState.
 */
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.IO.Encrypted;
using UTIL.Logging;
using UTIL.StateMachine;
using System;
using PAL.RemoteDevices;
using UTIL.Timer;

namespace SAL.BlueConnect.IO.Router.States
{
    class SendingState : StateBase<IORouterContext>
    {
        protected UTIL.Timer.Timer SendTimer = UTIL.Timer.Timer.Empty;
        protected EventHandler _timeoutHandler;
        public static readonly SendingState Instance = new SendingState();
        static Transition<IORouterContext> _transitionDisconnected = new Transition<IORouterContext>(new ReConnectState(), "Disconnected");
        /// <summary>
        /// Virtual, so a derived sending state can supply its own disconnect transition and keep
        /// the rest of the table.
        /// </summary>
        protected virtual Transition<IORouterContext> TRANSITION_DISCONNECTED => _transitionDisconnected;



        protected static readonly Transition<IORouterContext> TRANSITION_SUCCESS = new Transition<IORouterContext>(new ReceivingState(), "SendSuccess");
        protected static readonly Transition<IORouterContext> TRANSITION_FAILED_RETRY = new Transition<IORouterContext>(new SendingState(), "SendFailed", ShouldRetry);
        protected static readonly Transition<IORouterContext> TRANSITION_FAILED_CANCEL = new Transition<IORouterContext>(new DisconnectingState(), "SendFailed", (context) => { return !ShouldRetry(context); }, context => { context.Result = IORouterResult.FAILED_TO_SEND; });
        protected static readonly Transition<IORouterContext> TRANSITION_TIMEOUT = new Transition<IORouterContext>(new SendingState(), "SendTimeout", ShouldRetry);

        /// <summary>
        /// Post-increment: true while SendingRetries is 0 or 1 and false from 2 on; each evaluation
        /// advances the counter that ReConnectState also checks.
        /// </summary>
        static bool ShouldRetry(IORouterContext context)
        {
            return context.SendingRetries ++ < 2;
        }

        protected override Transition<IORouterContext>[] Transitions
        {
            get
            {
                return new Transition<IORouterContext>[]
                {
                    TRANSITION_SUCCESS,
                    TRANSITION_FAILED_RETRY,
                    TRANSITION_FAILED_CANCEL,
                    TRANSITION_TIMEOUT,
                    TRANSITION_DISCONNECTED
                };
            }
        }

        /// <summary>
        /// Sendet den Inhalt des Buffers zum Service
        /// </summary>
        public override void Enter(IORouterContext Context)
        {
            Log.Debug("SendingState >> Enter");
            RemoteDevice device = Context.ActionSequence.Device;
            IOActionCommand ioCommand = Context.ActionSequence.IOCommands[0];
            ioCommand.TransitionToInProgress();
            DeviceAction action = ioCommand.Command.Action;
            // DELAY sends nothing itself and returns once the trigger has moved
            // on to ReceivingState.
            if( action == DeviceAction.DELAY )
            {
                // Starting receive-queue updates is the only device work DELAY does before
                // SendSuccess.
                Context.ActionSequence.Device.RxQueue.StartUpdates();
                Context.Trigger("SendSuccess");
                return;
            }
            IOBase ioBase = Context.Router.IoServiceByAction(action);
            // The watchdog is armed before the write, so the time the write takes counts toward
            // the timeout.
            initWatchdog(Context);
            Log.Debug("Sending Action: "+action.ToString());
            if (ioBase is EncryptedIO) // check if encrypted
            {
                ioBase.WriteNotificationAsync(device, device.TxStream, action, ioCommand.Command);
            }
            else
            {
                ioBase.WriteNotification(device, device.TxStream, action, ioCommand.Command);
            }
            Log.Debug("Notification geschrieben:");                       
        }

        public override void Exit(IORouterContext Context)
        {
            disposeWatchdog();
        }


        protected virtual void initWatchdog(IORouterContext Context)
        {
            SendTimer = new UTIL.Timer.Timer(5000, 1);
            _timeoutHandler = delegate (object sender, EventArgs e)
            {
                SendTimer.OnComplete -= _timeoutHandler;
                SendTimer.Stop();
                SendTimer.Dispose();
                Context.Trigger("SendFailed");
            };
            SendTimer.OnComplete += _timeoutHandler;
            SendTimer.Start();
        }
        void disposeWatchdog()
        {            
            // Resetting to Timer.Empty keeps the field non-null, so later Stop and Dispose calls
            // need no null check.
            SendTimer.OnComplete -= _timeoutHandler;
            SendTimer.Stop();
            SendTimer.Dispose();
            SendTimer = UTIL.Timer.Timer.Empty;
        }
    }
}
