/*
 * Holds the shared state of the IO router's state machine and turns outside events into string
 * triggers. Device events from the current action sequence, transmit-stream and receive-queue
 * events, and the cache's notifications-enabled change each call Trigger. Trigger logs the trigger
 * and raises OnTrigger with its name. States receive this context and use it to read the action
 * sequence, set Result and the retry counters, and fire triggers of their own. Each Register
 * method detaches handlers from the old source before attaching them to the new one, so only the
 * current sources fire triggers.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using PAL.QueueHandling;
using PAL.Streaming;
using SAL.BlueConnect.Cache;
using UTIL.Logging;
using UTIL.StateMachine;
using UTIL.StateReportHandling;
using ErrorEventArgs = UTIL.StateReportHandling.ErrorEventArgs;

namespace SAL.BlueConnect.IO.Router
{
    public class IORouterContext
    {
        public const int MAX_RETRIES_CONNECT = 2;
        public const int MAX_RETRIES_SEND = 2;
        public const double SEND_TIMEOUT = 5000;
        public const double RECEIVE_TIMEOUT = 5000;
        public const double RECEIVE_TIMEOUT_TEACHING = 24000;
        /// <summary>
        /// This is the interval, in milliseconds, of the System.Timers.Timer that ConnectingState
        /// starts; 15000 allows 15 seconds to connect.
        /// </summary>
        public const double CONNECTION_TIMEOUT = 15000;

        /// <summary>
        /// Transitions match these names by string equality. ConnectedState, ConnectingState and
        /// FinalState also spell several of them as literals ("SendAction", "Disconnected",
        /// "ConnectFailed", "RX_Connected", "TX_Connected", "Reset_Statemashine"), so renaming one
        /// here means changing those literals too.
        /// </summary>
        public const string TRIGGER_CONNECT = "Connect";
        public const string TRIGGER_RECONNECT = "ReConnect";
        public const string TRIGGER_CONNECT_FAILED = "ConnectFailed";
        public const string TRIGGER_CONNECTED_RX = "RX_Connected";
        public const string TRIGGER_CONNECTED_TX = "TX_Connected";
        public const string TRIGGER_NOTIFICATION_ON = "NotificationsEnabled";
        public const string TRIGGER_DISCONNECTED = "Disconnected";
        public const string TRIGGER_SEND_ACTION = "SendAction";
        public const string TRIGGER_SEND_SUCCESS = "SendSuccess";
        public const string TRIGGER_SEND_FAILED = "SendFailed";
        public const string TRIGGER_SEND_TIMEOUT = "SendTimeout";
        public const string TRIGGER_RECEIVED_CHUNK = "ReceivedChunk";
        public const string TRIGGER_RECEIVED_NOTIFICATION = "ReceivedNotification";
        public const string TRIGGER_RECEIVED_LAST_NOTIFICATION = "ReceivedLastNotification";
        public const string TRIGGER_RECEIVE_TIMEOUT = "ReceiveTimeout";
        public const string TRIGGER_CONNECTION_TIMEOUT = "ConnectionTimeout";
        public const string TRIGGER_RECEIVED_ABORT = "ReceiveAbort";
        public const string TRIGGER_RESET = "Reset_Statemashine";

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public IORouterResult Result;

        /// <summary>
        /// This starts as the Empty sequence rather than null, so the first RegisterActionSequence
        /// call can unsubscribe from its Device without a null check.
        /// </summary>
        private IOActionSequence _ActionSequence = IOActionSequence.Empty;
        private IOCache _SystemCache;

        /// <summary>
        /// The empty default handler means raising the event never meets a null delegate, even
        /// before anything subscribes.
        /// </summary>
        public event EventHandler<object> OnTrigger = delegate
        {
            return;
        };

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public IORouter Router;

        /// <summary>
        /// ConnectingState increments ConnectionRetries every time its retry check runs.
        /// </summary>
        public int ConnectionRetries;
        public int SendingRetries;

        public IOActionSequence ActionSequence
        {
            get { return _ActionSequence; }
            // Assigning goes through RegisterActionSequence so that the device event handlers
            // follow the new sequence.
            set { RegisterActionSequence(value); }
        }

        /// <summary>
        /// These start as the Empty placeholders so the Register methods can always unsubscribe
        /// from the current value.
        /// </summary>
        protected NotifingQueue<MemoryStream> _RxQueue = NotifingQueue<MemoryStream>.Empty;
        protected NotifingStream _TxStream = NotifingStream.Emtpy;

        public NotifingQueue<MemoryStream> NotificationQueue
        {
            get { return _RxQueue; }
        }

        internal IOCache SystemCache
        {
            get { return _SystemCache; }
            set { RegisterSystemCache(value); }
        }

        /// <summary>
        /// ToString is called on the trigger for the log line, so a null trigger throws before
        /// OnTrigger is raised.
        /// </summary>
        public virtual void Trigger(Object trigger)
        {
            Log.Debug("TriggerCalled: " + trigger.ToString());
            OnTrigger(this, trigger);
        }

        internal virtual void RegisterTxStream(NotifingStream stream)
        {
            _TxStream.OnDataSend -= TxStream_OnDataSend;
            _TxStream.OnError -= TxStream_OnError;
            _TxStream = stream;
            _TxStream.OnDataSend += TxStream_OnDataSend;
            _TxStream.OnError += TxStream_OnError;
        }

        internal virtual void TxStream_OnDataSend(object sender, EventArgs e)
        {
            Trigger(TRIGGER_SEND_SUCCESS);
        }

        internal virtual void TxStream_OnError(object sender, ErrorEventArgs e)
        {
            Trigger(TRIGGER_SEND_FAILED);
        }

        /// <summary>
        /// Anything already queued in the new queue is dropped before the handlers attach.
        /// DisconnectingState registers the Empty queue to detach from the device.
        /// </summary>
        internal virtual void RegisterRxQueue(NotifingQueue<MemoryStream> notifingQueue)
        {
            notifingQueue.Clear();
            _RxQueue.OnDataReceived -= RxQueue_OnDataReceived;
            _RxQueue.OnError -= RxQueue_OnErrorReceived;
            _RxQueue = notifingQueue;
            _RxQueue.OnDataReceived += RxQueue_OnDataReceived;
            _RxQueue.OnError += RxQueue_OnErrorReceived;
        }

        internal virtual void RxQueue_OnErrorReceived(object sender, ErrorEventArgs e)
        {
            Trigger(TRIGGER_SEND_FAILED);
        }

        internal virtual void RxQueue_OnDataReceived(object sender, EventArgs e)
        {
            Trigger(TRIGGER_RECEIVED_CHUNK);
        }

        private void RegisterSystemCache(IOCache cache)
        {
            // Unlike the other sources, the cache may be null, so both the unsubscribe and the
            // subscribe are guarded.
            if (SystemCache != null) SystemCache.OnPropertyChanged -= SystemCache_OnPropertyChanged;

            _SystemCache = cache;

            if (SystemCache != null) SystemCache.OnPropertyChanged += SystemCache_OnPropertyChanged;
        }

        internal virtual void SystemCache_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored, and so is a NotificationsEnabled change to false.
            if (e.PropertyName == TRIGGER_NOTIFICATION_ON && SystemCache.NotificationsEnabled)
                Trigger(TRIGGER_NOTIFICATION_ON);
        }

        private void RegisterActionSequence(IOActionSequence sequence)
        {
            // The old sequence's device is unsubscribed before the swap. This step and the
            // subscription below dereference Device, so every sequence assigned, including the
            // initial Empty one, must have a non-null Device.
            ActionSequence.Device.OnConnectFailed -= Device_OnConnectFailed;
            ActionSequence.Device.OnDisconnected -= Device_OnDisconnected;
            ActionSequence.Device.OnRxReady -= Device_OnRxReady;
            ActionSequence.Device.OnTxReady -= Device_OnTxReady;

            _ActionSequence = sequence;

            ActionSequence.Device.OnConnectFailed += Device_OnConnectFailed;
            ActionSequence.Device.OnDisconnected += Device_OnDisconnected;
            ActionSequence.Device.OnRxReady += Device_OnRxReady;
            ActionSequence.Device.OnTxReady += Device_OnTxReady;
        }

        internal virtual void Device_OnConnectFailed(object sender, EventArgs e)
        {
            Trigger(TRIGGER_CONNECT_FAILED);
        }

        internal virtual void Device_OnDisconnected(object sender, EventArgs e)
        {
            Trigger(TRIGGER_DISCONNECTED);
        }

        internal virtual void Device_OnRxReady(object sender, EventArgs e)
        {
            Trigger(TRIGGER_CONNECTED_RX);
        }

        internal virtual void Device_OnTxReady(object sender, EventArgs e)
        {
            Trigger(TRIGGER_CONNECTED_TX);
        }
    }
}
