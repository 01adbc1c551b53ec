/*
 * Routes the same device, transmit-stream, receive-queue and system-cache events as
 * IORouterContext, but raises the _BlueControl variant of each trigger name. A state machine must
 * therefore register its transitions under these names to react to this context. Subscribing and
 * unsubscribing stay in the base Register methods; only the handlers and the transmit-stream
 * registration are overridden. A stream registered here is emptied before the base method wires up
 * its events.
 */
using System;
using System.ComponentModel;
using PAL.Streaming;
using UTIL.StateReportHandling;
using ErrorEventArgs = UTIL.StateReportHandling.ErrorEventArgs;

namespace SAL.BlueConnect.IO.Router
{
    public class IORouterBlueControlContext : IORouterContext
    {
        /// <summary>
        /// These have the same values as the base constants of the same name. ConnectingState reads
        /// IORouterContext.MAX_RETRIES_CONNECT, not this copy.
        /// </summary>
        public const int MAX_RETRIES_CONNECT = 2;
        public const int MAX_RETRIES_SEND = 2;
        public const double SEND_TIMEOUT = 5000;
        public const double RECEIVE_TIMEOUT = 5000;

        /// <summary>
        /// Each name is the base trigger name with a _BlueControl suffix. A transition fires only
        /// for an equal string, so any transition meant to react to these events must use these
        /// exact names.
        /// </summary>
        public const string TRIGGER_CONNECT_BLUECONTROL = "Connect_BlueControl";
        public const string TRIGGER_RECONNECT_BLUECONTROL = "ReConnect_BlueControl";
        public const string TRIGGER_CONNECT_FAILED_BLUECONTROL = "ConnectFailed_BlueControl";
        public const string TRIGGER_CONNECTED_RX_BLUECONTROL = "RX_Connected_BlueControl";
        public const string TRIGGER_CONNECTED_TX_BLUECONTROL = "TX_Connected_BlueControl";
        public const string TRIGGER_NOTIFICATION_ON_BLUECONTROL = "NotificationsEnabled_BlueControl";
        public const string TRIGGER_DISCONNECTED_BLUECONTROL = "Disconnected_BlueControl";
        public const string TRIGGER_DISCONNECT_BLUECONTROL = "Disconnect_BlueControl";
        public const string TRIGGER_SEND_ACTION_BLUECONTROL = "SendAction_BlueControl";
        public const string TRIGGER_SEND_SUCCESS_BLUECONTROL = "SendSuccess_BlueControl";
        public const string TRIGGER_SEND_FAILED_BLUECONTROL = "SendFailed_BlueControl";
        public const string TRIGGER_SEND_TIMEOUT_BLUECONTROL = "SendTimeout_BlueControl";
        public const string TRIGGER_RECEIVED_CHUNK_BLUECONTROL = "ReceivedChunk_BlueControl";
        public const string TRIGGER_RECEIVED_NOTIFICATION_BLUECONTROL = "ReceivedNotification_BlueControl";
        public const string TRIGGER_RECEIVED_LAST_NOTIFICATION_BLUECONTROL = "ReceivedLastNotification_BlueControl";
        public const string TRIGGER_RECEIVE_TIMEOUT_BLUECONTROL = "ReceiveTimeout_BlueControl";
        public const string TRIGGER_RECEIVED_ABORT_BLUECONTROL = "ReceiveAbort_BlueControl";
        public const string TRIGGER_CONNECTION_TIMEOUT_BLUECONTROL = "ConnectionTimeout_BlueControl";
        /// <summary>
        /// This keeps the base reset name's spelling "Statemashine"; triggers are compared as exact
        /// strings.
        /// </summary>
        public const string TRIGGER_RESET_BLUECONTROL = "Reset_Statemashine_BlueControl";
        /// <summary>
        /// Unlike the others, this name and the next one contain spaces, which must be matched
        /// exactly.
        /// </summary>
        public const string TRIGGER_RECEIVED_EVENT_BLUECONTROL = "Event Received_BlueControl";
        public const string TRIGGER_START_SENDING_RECIVING_BLUECONTROL = "Start Sending_Receiving_BlueControl";
        public const string TRIGGER_NOTIFICATIONS_QUEUED_BLUECONTROL = "NotificationsQueued_BlueControl";

        internal override void TxStream_OnDataSend(object sender, EventArgs e)
        {
            Trigger(TRIGGER_SEND_SUCCESS_BLUECONTROL);
        }

        internal override void TxStream_OnError(object sender, ErrorEventArgs e)
        {
            Trigger(TRIGGER_SEND_FAILED_BLUECONTROL);
        }

        /// <summary>
        /// Errors from the receive queue raise the same send-failed trigger as transmit errors, as
        /// the base does.
        /// </summary>
        internal override void RxQueue_OnErrorReceived(object sender, ErrorEventArgs e)
        {
            Trigger(TRIGGER_SEND_FAILED_BLUECONTROL);
        }

        internal override void RxQueue_OnDataReceived(object sender, EventArgs e)
        {
            Trigger(TRIGGER_RECEIVED_CHUNK_BLUECONTROL);
        }

        /// <summary>
        /// As in the base, the trigger fires only when notifications are on; a change that turns
        /// them off raises nothing.
        /// </summary>
        internal override void SystemCache_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TRIGGER_NOTIFICATION_ON && SystemCache.NotificationsEnabled)
            {
                Trigger(TRIGGER_NOTIFICATION_ON_BLUECONTROL);
            }
        }

        internal override void Device_OnConnectFailed(object sender, EventArgs e)
        {
            Trigger(TRIGGER_CONNECT_FAILED_BLUECONTROL);
        }

        internal override void Device_OnDisconnected(object sender, EventArgs e)
        {
            Trigger(TRIGGER_DISCONNECTED_BLUECONTROL);
        }

        internal override void Device_OnRxReady(object sender, EventArgs e)
        {
            Trigger(TRIGGER_CONNECTED_RX_BLUECONTROL);
        }

        internal override void Device_OnTxReady(object sender, EventArgs e)
        {
            Trigger(TRIGGER_CONNECTED_TX_BLUECONTROL);
        }

        internal override void RegisterTxStream(NotifingStream stream)
        {
            // Only a real stream is truncated to length 0, which drops any bytes left in it. The
            // Empty placeholder that DisconnectingState registers is passed through untouched.
            if (stream != NotifingStream.Emtpy)
            {
                stream.SetLength(0);
            }
            // Truncation happens before the base moves the data-sent and error handlers onto this
            // stream.
            base.RegisterTxStream(stream);
        }
    }
}
