/*
 * Integer codes grouped by area in nested classes, each constant carrying a DescriptionAttribute
 * with human-readable, mostly German text. Each area keeps its own range: application codes are
 * single digits, communication codes are in the 200s, Bluetooth state machine codes in the 300s
 * and crypting codes in the 400s.
 */
using System.ComponentModel;

namespace UTIL.StateReportHandling
{
    public class ErrorCodes
    {
        public class ApplicationError
        {
            /// <summary>
            /// The attribute is attached to the const field, so reading it needs the FieldInfo of
            /// the nested class; the int value alone carries no attribute.
            /// </summary>
            [Description("Allgemeiner  Applikationsfehler")]
            public const int DefaultApplicationError = 1;

            [Description("Channel Not Supported")]
            public const int ChannelNotSupported = 8;
        }

        public class CommunicationError
        {
            [Description("Allgemeiner Kommunikationsfehler")]
            public const int DefaultCommunicationError = 200;

            [Description("Fehler beim Verbindungsaufbau")]
            public const int ConnectionError = 201;

            [Description("Fehler beim Trennen der Verbindung")]
            public const int DisconnectionError = 202;

            [Description("Keine Verbindung möglich")]
            public const int ConnectionNotPossibleError = 203;

            [Description("Keine Verbindung möglich")]
            public const int SucceededDisconnect = 204;
        }

        public class BluetoothStateMachineError
        {
            /// <summary>
            /// These are compile-time constants copied into callers at build time, so changing a
            /// number requires rebuilding the code that uses it.
            /// </summary>
            [Description("Allgemeiner Fehler des Bluetooth Zustandsautomaten")]
            public const int DefaultBluetoothStateMachineError = 300;

            [Description("Disconnect ausgelöst durch einen Trigger")]
            public const int DisconnectedTrigger = 301;

            [Description("Timeout im Zustand \"Empfangen\"")]
            public const int ReceivingTimeout = 302;

            [Description("Allgemeiner Fehler in der Kommandosequenz")]
            public const int DefaultActionSequenceError = 303;

            [Description("Kommandofehler")]
            public const int CommandError = 304;
        }

        public class CryptingError
        {
            [Description("Allgemeiner Fehler")]
            public const int DefaultCryptingError = 400;

            [Description("Verschluesselungsfehler")]
            public const int EncryptionFailure = 402;
        }
    }
}
