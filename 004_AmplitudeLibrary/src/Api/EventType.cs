/*
 * Lower-camel event names. Settings has separate WELTARIO and GTA variants. Most entries differ
 * from AmplitudeConstants only in the case of the first letter, e.g. "appliance" here and
 * "Appliance" there, so the strings in the two sets are not equal.
 */
namespace AmplitudeLibrary.Api
{
    public static class EventType
    {
        public const string TEACHED_APPLIANCE_EVENT = "appliance";
        public const string COMMON_APP_INFOS_EVENT = "commonAppInfos";
        public const string EXECUTED_CHANNEL_EVENT = "executedChannel";
        public const string PURCHASE_ITEM_EVENT = "purchaseItem";
        public const string SCREEN_VISITS_EVENT = "screenVisits";
        public const string TEACHED_CHANNEL_EVENT = "teachedChannel";
        public const string OPERATOR_DIAGNOSTICS_DATA_EVENT = "operatorDiagnosticData";
        public const string OPERATOR_ERROR_EVENT = "operatorError";
        public const string OPERATOR_SETTINGS_WELTARIO_EVENT = "operatorSettingsWELTARIO";
        public const string OPERATOR_SETTINGS_GTA_EVENT = "operatorSettingsGTA";
    }
}
