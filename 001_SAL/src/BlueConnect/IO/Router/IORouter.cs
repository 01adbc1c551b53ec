/*
 * Runs one IOActionSequence at a time through a state machine whose shared IORouterContext holds
 * the current sequence, the cache, retry counters and the result. Send copies the caller's
 * sequence into the context and raises "Connect". Every trigger raised on the context is logged,
 * set and processed in that order. When a run ends, NotifyFinished fires the sequence's completion
 * or failure events, resets the context and then raises OnRouterFinished. Each command is served
 * by one of four IO services, picked from bits 16–23 of its DeviceAction value.
 */
using System;
using System.Collections.Generic;
using PAL.RemoteDevices;
using PAL.StorageInterface.Interfaces;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.BlueControl;
using SAL.BlueConnect.IO.Encrypted;
using SAL.BlueConnect.IO.Router.States;
using SAL.BlueConnect.IO.Signed;
using UTIL.Logging;
using UTIL.StateMachine;

namespace SAL.BlueConnect.IO.Router
{
    /// <summary>
    /// Implements an IORouter
    /// </summary>
    public class IORouter : StateMachineBase<IORouterContext>, IDisposable
    {
        /// <summary>
        /// Static, so one switch controls state-transition debug output for every router instance,
        /// subclasses included.
        /// </summary>
        public static bool ENABLE_LOG = false;
        public delegate void IORouterResultHandler(IORouter sender, IORouterResult result);
        /// <summary>
        /// Handles Outputcommand errors.
        /// </summary>
        public event IORouterResultHandler OnRouterFinished = (a, b) => { };

        /// <summary>
        /// The constructors write the cache and router through this virtual property. A subclass
        /// that overrides it therefore gets them on its own context, because C# runs the subclass
        /// field initializers before the base constructor.
        /// </summary>
        protected override IORouterContext Context
        {
            get
            {
                return _context;
            }
        }
        private IORouterContext _context = new IORouterContext();

        /// <summary>
        /// Any state other than DisconnectedState counts as busy, which matches the only state in
        /// which Send accepts a sequence.
        /// </summary>
        public virtual bool IsBusy => !(ActiveState is DisconnectedState);

        internal IOCache SystemCache => Context.SystemCache;

        /// <summary>
        /// Service ids are the byte held in bits 16–23 of a DeviceAction; IoServiceByAction
        /// extracts it and IoServiceById resolves it.
        /// </summary>
        public const byte IO_ID_NONE = 0x00;
        public const byte IO_ID_SIGNED = 0x01;
        public const byte IO_ID_ENCRYPTED = 0x02;
        public const byte IO_ID_CONFIGURATION = 0x03;

        private Dictionary<byte, IOBase> ioServices;

        /// <summary>
        /// The cache is stored before InitIoServices, which passes that same cache to each service
        /// it creates.
        /// </summary>
        internal IORouter(Storage storage, IOCache cache) : base(DisconnectedState.Instance)
        {
            Context.SystemCache = cache;
            Context.Router = this;

            InitIoServices(Context.SystemCache);

            // LogTrigger runs before SetTrigger and ProcessTrigger, so it reads the context as it
            // was before the state reacts to the trigger.
            Context.OnTrigger += (sender, trigger) =>
            {
                LogTrigger(trigger);
                SetTrigger(trigger);
                ProcessTrigger();
            };
        }

        /// <summary>
        /// Same setup as above, but the caller picks the initial state; IORouterBlueControl uses
        /// this to start in its own disconnected state.
        /// </summary>
        internal IORouter(Storage storage, IOCache cache, StateBase<IORouterContext> state) : base(state)
        {
            Context.SystemCache = cache;
            Context.Router = this;

            InitIoServices(Context.SystemCache);

            Context.OnTrigger += (sender, trigger) =>
            {
                LogTrigger(trigger);
                SetTrigger(trigger);
                ProcessTrigger();
            };
        }

        /// <summary>
        /// Only two transitions produce log events. All others are visible only through the debug
        /// line, and only when ENABLE_LOG is set.
        /// </summary>
        protected override void ActiveStateChanged(StateBase<IORouterContext> oldState, StateBase<IORouterContext> newState)
        {
            if (ENABLE_LOG)
            {
                Log.Debug("State Changed: " + oldState.GetType().Name + " > " + newState.GetType().Name);
            }
            // Log important states...
            if (oldState is ConnectingState && newState is ConnectedState)
            {
                SystemCache.LogList.SetEvent(LogEvent.IoReady);
            }
            else if (oldState is ConnectedState && newState is DisconnectingState)
            {
                SystemCache.LogList.SetEvent(LogEvent.IoSequenceComplete);
            }
        }

        /// <summary>
        /// Non-string triggers and unlisted strings log nothing.
        /// </summary>
        protected virtual void LogTrigger(object trigger)
        {
            if (trigger is string)
            {
                switch (trigger as string)
                {
                    case "ConnectFailed":
                        SystemCache.LogList.SetEvent(LogEvent.IoConnectionFailed);
                        break;
                    case "SendSuccess":
                        // The first queued command's action is logged. With an empty queue the
                        // value is -1 cast to DeviceAction, because the ternary yields an int
                        // before the cast.
                        SystemCache.LogList.SetEvent(LogEvent.IoSendCommandSuccess, (DeviceAction)(Context.ActionSequence.IOCommands.Count > 0 ? (int)Context.ActionSequence.IOCommands[0].Command.Action : -1));
                        break;
                    case "SendFailed":
                        SystemCache.LogList.SetEvent(LogEvent.IoSendCommandFailed, (DeviceAction)(Context.ActionSequence.IOCommands.Count > 0 ? (int)Context.ActionSequence.IOCommands[0].Command.Action : -1));
                        break;
                    case "ReceivedNotification":
                        SystemCache.LogList.SetEvent(LogEvent.IoReceivedNotification);
                        break;
                    case "ReceivedLastNotification":
                        SystemCache.LogList.SetEvent(LogEvent.IoActionComplete);
                        break;
                    case "Disconnected":
                        SystemCache.LogList.SetEvent(LogEvent.IoDisconnected);
                        break;
                    case "ReceiveAbort":
                        SystemCache.LogList.SetEvent(LogEvent.IoSequenceFailed);
                        break;
                }
            }
        }

        public bool Send(RemoteDevice device, params DeviceCommand[] commands)
        {
            return Send(new IOActionSequence(device, commands));
        }


        /// <summary>
        /// Executes a single action on the connected devices, after completion on calls the callback passed by the action.
        /// </summary>
        public virtual bool Send(IOActionSequence sequence)
        {
            // The caller's sequence is copied, so the insert below changes only the copy's list.
            // Event handlers are copied as they are at this moment; handlers added to the caller's
            // object later are not seen here.
            if (ActiveState is DisconnectedState)
            {
                Context.ActionSequence = new IOActionSequence(sequence);
                if (
                    Context.ActionSequence.IOCommands != null &&
                    Context.ActionSequence.IOCommands.Count > 0 &&
                    Context.ActionSequence.IOCommands[0].Command.Action != DeviceAction.AUTHENTICATE)
                {
                    // Example: [OPEN] becomes [ENABLE_NOTIFICATIONS, OPEN], while [AUTHENTICATE,
                    // …] is left unchanged. An empty sequence gets no insert, but "Connect" is
                    // still raised.
                    Context.ActionSequence.IOCommands.Insert(0, new IOActionCommand(new DeviceCommand(DeviceAction.ENABLE_NOTIFICATIONS)));
                }
                Context.Trigger("Connect");
                // True only means the run was started; its outcome arrives later through the
                // sequence's events and OnRouterFinished.
                return true;
            }
            else
            {
                Log.Warn("Requestet Transmission won't be executed! (Busy)");
                return false;
            }
        }

        /// <summary>
        /// Notify about finished transmission
        /// </summary>
        /// <param name="result"></param>
        protected internal virtual void NotifyFinished(IORouterResult result)
        {
            // Records whether SUCCESS already fired OnSequenceComplete, so the Context.Result
            // check below does not fire it a second time.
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

                // This case only logs, and no failure event is dispatched from here.
                case IORouterResult.FAILED_ACTION_SEQ:
                    SystemCache.LogList.SetEvent(LogEvent.IoSequenceFailed);
                    break;
            }

            // A failure result combined with Context.Result == SUCCESS still fires
            // OnSequenceComplete. For example, FAILED_TO_SEND with a successful context result
            // fires OnSequenceFailed and then OnSequenceComplete.
            if (!completed && Context.Result == IORouterResult.SUCCESS)
            {
                Context.ActionSequence.dispatchSequenceComplete();
            }

            // Runs after the events and before OnRouterFinished, so its handlers see the Empty
            // sequence and zero retry counters.
            ResetMashine();

            TriggerRouterFinished(this, result);


        }

        internal void TriggerRouterFinished(IORouter router, IORouterResult result)
        {
            OnRouterFinished?.Invoke(router, result);
        }

        /// <summary>
        /// Reports a result through the sequence's events like NotifyFinished, but leaves the
        /// context untouched and does not raise OnRouterFinished.
        /// </summary>
        internal virtual void NotifyAction(IORouterResult result)
        {
            switch (result)
            {
                case IORouterResult.SUCCESS:
                    SystemCache.LogList.SetEvent(LogEvent.IoFinishedSuccess);
                    Context.ActionSequence.dispatchSequenceComplete();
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

                case IORouterResult.FAILED_ACTION_SEQ:
                    SystemCache.LogList.SetEvent(LogEvent.IoSequenceFailed);
                    break;
            }

            // With result SUCCESS, completion has already been dispatched above, so it is not
            // dispatched again here.
            if (result != IORouterResult.SUCCESS && Context.Result == IORouterResult.SUCCESS)
                Context.ActionSequence.dispatchSequenceComplete();
        }

        /// <summary>
        /// Clears the sequence and both retry counters. It does not change the active state.
        /// </summary>
        protected virtual void ResetMashine()
        {
            Context.ActionSequence = IOActionSequence.Empty;
            Context.ConnectionRetries = 0;
            Context.SendingRetries = 0;
        }

        private void InitIoServices(IOCache cache)
        {
            // Service 0 is allways the empty io service. returned on error.
            ioServices = new Dictionary<byte, IOBase>()
            {
                { IO_ID_NONE, IOBase.Empty },
                { IO_ID_SIGNED, new SignedIO(cache) },
                { IO_ID_ENCRYPTED, new EncryptedIO(cache) },
                { IO_ID_CONFIGURATION, new BlueControlIO(cache) },
            };
        }

        internal virtual IOBase IoServiceByAction(DeviceAction action)
        {
            // Example: an action value of 0x00020005 gives (0x00020005 & 0x00FF0000) >> 16 = 0x02,
            // which selects EncryptedIO.
            byte ioId = (byte)((((int)action) & 0x00FF0000) >> 16);

            return IoServiceById(ioId);
        }

        /// <summary>
        /// Never returns null. An unmapped id is logged and resolved to IOBase.Empty, the same
        /// object registered under IO_ID_NONE.
        /// </summary>
        internal virtual IOBase IoServiceById(byte ioId)
        {
            IOBase result = null;
            if (ioServices.TryGetValue(ioId, out result))
            {
                return result;
            }
            Log.Error("No service found for id 0x" + ioId.ToString("X2") + " (Defaulting to IOBase.Empty)");
            return IOBase.Empty;
        }

        public virtual void Dispose()
        {

        }
    }
}
