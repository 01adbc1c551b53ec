/*
 * Event type names that Amplitude passes to the tracking service, one per send method. Renaming a
 * string changes the event name the service receives for that method. DashboardLibraryVersion is a
 * plain uint and is not an event type.
 */
namespace AmplitudeLibrary
{
    public static class AmplitudeConstants
    {
        public const string TeachedApplianceEventType = "Appliance";
        public const string TeachedChannelEventType = "TeachedChannel";
        public const string ExecutedChannelEventType = "ExecutedChannel";
        public const string PurchaseItemEventType = "PurchaseItem";
        public const string ScreenVisitsEventType = "ScreenVisits";
        public const string CommonAppInfosEventType = "CommonAppInfos";
        public const string OperatorDiagnosticDataEventType = "OperatorDiagnosticData";
        public const string OperatorErrorsEventType = "OperatorError";
        public const string OperatorSettings = "OperatorSettings";

        public const uint DashboardLibraryVersion = 1;
    }
}
