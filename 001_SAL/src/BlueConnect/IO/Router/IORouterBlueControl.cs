/*
 * Runs sequences over configuration connections using the BlueControl state set, with every
 * trigger name suffixed "_BlueControl". Unlike the base router, Send also accepts a new sequence
 * while connected or sending/receiving, so several sequences can run on one connection, and it
 * prepends no ENABLE_NOTIFICATIONS command. NotifyFinished also dispatches failure for
 * FAILED_ACTION_SEQ. The overridden ResetMashine raises a reset trigger, so finishing a run also
 * moves the state machine.
 */
using PAL.RemoteDevices;
using PAL.StorageInterface.Interfaces;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.Router.States;
using SAL.BlueConnect.IO.Router.States.BlueControl;
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router
{
    internal class IORouterBlueControl : IORouter
    {
        /// <summary>
        /// Replaces the base context with an IORouterBlueControlContext. This field is initialized
        /// before the base constructor runs, so the cache, router and trigger handler set there
        /// land on this object.
        /// </summary>
        protected override IORouterContext Context
        {
            get
            {
                return _context;
            }
        }
        private IORouterBlueControlContext _context = new IORouterBlueControlContext();

        /// <summary>
        /// Starts in BlueControlDisconnectedState instead of the base DisconnectedState.
        /// </summary>
        internal IORouterBlueControl(Storage storage, IOCache cache) : base(storage, cache, BlueControlDisconnectedState.Instance)
        {
        }

        internal IORouterBlueControl(Storage storage, IOCache cache, StateBase<IORouterContext> state) : base(storage, cache, state)
        {
        }

        /// <summary>
        /// The connected, sending/receiving and disconnected states are not listed, so they count
        /// as idle; these are the states in which Send accepts a sequence.
        /// </summary>
        public override bool IsBusy =>
            ActiveState is BlueControlSendingState ||
            ActiveState is BlueControlReceivingState ||
            ActiveState is BlueControlReConnectState ||
            ActiveState is BlueControlConnectingState ||
            ActiveState is BlueControlDisconnectingState ||
            ActiveState is BlueControlDisconnectingState;

        public override bool Send(IOActionSequence sequence)
        {
            // The sequence is replaced only when the call is accepted.
            // A sequence starting with BLUECONTROL_DISABLE_NOTIFICATIONS never opens a connection
            // from the disconnected state and is rejected.
            if (
                ActiveState is BlueControlDisconnectedState &&
                sequence.IOCommands.Count > 0 &&
                sequence.IOCommands[0].Command.Action != DeviceAction.BLUECONTROL_DISABLE_NOTIFICATIONS
                )
            {
                Context.ActionSequence = new IOActionSequence(sequence);
                Context.Trigger("Connect_BlueControl");
                return true;
            }
            else if (ActiveState is BlueControlConnectedState)
            {
                // The device's receive queue and transmit stream are registered before
                // "SendAction_BlueControl" is raised. This lets the send work on the device named
                // by this sequence.
                Context.ActionSequence = new IOActionSequence(sequence);
                Context.RegisterRxQueue(Context.ActionSequence.Device.RxQueue);
                Context.RegisterTxStream(Context.ActionSequence.Device.TxStream);
                Context.Trigger("SendAction_BlueControl");
                return true;
            }
            else if (ActiveState is BlueControlSendingReceivingState)
            {
                // The running sequence is replaced, and no queue or stream is registered on this
                // path.
                Context.ActionSequence = new IOActionSequence(sequence);
                Context.Trigger("SendAction_BlueControl");
                return true;
            }
            else
            {
                // Also reached from the disconnected state when the sequence is empty.
                Log.Warn("Requestet Transmission won't be executed! (Busy)");
                return false;
            }
        }

        /// <summary>
        /// Notify about finished transmission
        /// </summary>
        /// <param name="result"></param>
        protected internal override void NotifyFinished(IORouterResult result)
        {
            // Prevents a second OnSequenceComplete when both the result and Context.Result are
            // SUCCESS.
            bool completed = false;

            switch (result)
            {
                case IORouterResult.SUCCESS:
                    SystemCache.LogList.SetEvent(LogEvent.IoFinishedSuccess);
                    Context.ActionSequence.dispatchSequenceComplete();
                    completed = true;
                    break;

                case IORouterResult.FAILED_TO_CONNECT:
                    SystemCache.LogList.SetEvent(LogEvent.IoFinishedConnectFailed);
                    Context.ActionSequence.dispatchSequenceFailed(result);
                    break;

                case IORouterResult.FAILED_TO_SEND:
                    SystemCache.LogList.SetEvent(LogEvent.IoFinishedSendFailed);
                    Context.ActionSequence.dispatchSequenceFailed(result);
                    break;

                case IORouterResult.FAILED_REC_TIMEOUT:
                    SystemCache.LogList.SetEvent(LogEvent.IoFinishedRecTimeout);
                    Context.ActionSequence.dispatchSequenceFailed(result);
                    break;

                // Unlike the base router, this case also fires OnSequenceFailed.
                case IORouterResult.FAILED_ACTION_SEQ:
                    SystemCache.LogList.SetEvent(LogEvent.IoSequenceFailed);
                    Context.ActionSequence.dispatchSequenceFailed(result);
                    break;
            }

            if (!completed && Context.Result == IORouterResult.SUCCESS)
            {
                Context.ActionSequence.dispatchSequenceComplete();
            }

            // Raises "Reset_Statemashine_BlueControl" before OnRouterFinished is raised below.
            ResetMashine();

            TriggerRouterFinished(this, result);
        }



        /// <summary>
        /// Same scheme as the base router with suffixed names. It also logs
        /// "Disconnect_BlueControl" as IoDisconnecting, tagged with the first queued action or -1
        /// when the queue is empty.
        /// </summary>
        protected override void LogTrigger(object trigger)
        {
            if (trigger is string)
            {
                switch (trigger as string)
                {
                    case "ConnectFailed_BlueControl":
                        SystemCache.LogList.SetEvent(LogEvent.IoConnectionFailed);
                        break;
                    case "Disconnect_BlueControl":
                        // Reads the queue before the state processes the trigger, so the action
                        // logged is the one still at the head.
                        SystemCache.LogList.SetEvent(LogEvent.IoDisconnecting, (DeviceAction)(Context.ActionSequence.IOCommands.Count > 0 ? (int)Context.ActionSequence.IOCommands[0].Command.Action : -1));
                        break;
                    case "SendSuccess_BlueControl":
                        SystemCache.LogList.SetEvent(LogEvent.IoSendCommandSuccess, (DeviceAction)(Context.ActionSequence.IOCommands.Count > 0 ? (int)Context.ActionSequence.IOCommands[0].Command.Action : -1));
                        break;
                    case "SendFailed_BlueControl":
                        SystemCache.LogList.SetEvent(LogEvent.IoSendCommandFailed, (DeviceAction)(Context.ActionSequence.IOCommands.Count > 0 ? (int)Context.ActionSequence.IOCommands[0].Command.Action : -1));
                        break;
                    case "ReceivedNotification_BlueControl":
                        SystemCache.LogList.SetEvent(LogEvent.IoReceivedNotification);
                        break;
                    case "ReceivedLastNotification_BlueControl":
                        SystemCache.LogList.SetEvent(LogEvent.IoActionComplete);
                        break;
                    case "Disconnected_BlueControl":
                        SystemCache.LogList.SetEvent(LogEvent.IoDisconnected);
                        break;
                    case "ReceiveAbort_BlueControl":
                        SystemCache.LogList.SetEvent(LogEvent.IoSequenceFailed);
                        break;
                }
            }
        }

        /// <summary>
        /// Entering BlueControlDisconnectedState logs IoDisconnected from any previous state. This
        /// is separate from the "Disconnected_BlueControl" trigger, which LogTrigger also logs as
        /// IoDisconnected.
        /// </summary>
        protected override void ActiveStateChanged(StateBase<IORouterContext> oldState, StateBase<IORouterContext> newState)
        {
            if (ENABLE_LOG)
            {
                Log.Debug("State Changed: " + oldState.GetType().Name + " > " + newState.GetType().Name);
            }
            // Log important states...
            if (oldState is BlueControlConnectingState && newState is BlueControlConnectedState)
            {
                SystemCache.LogList.SetEvent(LogEvent.IoReady);
            }
            else if (oldState is BlueControlConnectedState && newState is BlueControlDisconnectingState)
            {
                SystemCache.LogList.SetEvent(LogEvent.IoSequenceComplete);
            }
            if (newState is BlueControlDisconnectedState)
            {
                SystemCache.LogList.SetEvent(LogEvent.IoDisconnected);
            }
        }


        /// <summary>
        /// Clears the context like the base version, then raises the reset trigger through the same
        /// handler that logs, sets and processes every trigger.
        /// </summary>
        protected override void ResetMashine()
        {
            Context.ActionSequence = IOActionSequence.Empty;
            Context.ConnectionRetries = 0;
            Context.SendingRetries = 0;

            Context.Trigger("Reset_Statemashine_BlueControl");
        }
    }
}
