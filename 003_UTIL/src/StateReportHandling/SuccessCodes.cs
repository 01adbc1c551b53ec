/*
 * Success codes in the 800s and 900s, kept apart from the error ranges, each labelled with a
 * German DescriptionAttribute on the constant.
 */
using System.ComponentModel;

namespace UTIL.StateReportHandling
{
    public class SuccessCodes
    {
        public class StateMachineSuccess
        {
            [Description("Disconnect Trigger wurde ausgelöst")]

            public const int DisconnectionTrigger = 800;

        }

        public class CommunicationSuccess
        {
            [Description("Verbindungsabbruch erfolgreich")]
            public const int DisconnectionSuccess = 900;

        }
    }
}
