/*
 * Contract that Amplitude implements, with one method per event kind. A list parameter becomes one
 * batch tracked under a single event type. IdentifyUser replaces the application properties added
 * to later events.
 */
using AmplitudeLibrary.Api;
using AmplitudeLibrary.Api.App;
using AmplitudeLibrary.Api.DiagnosticData;

namespace AmplitudeLibrary.Interface
{
    public interface IAmplitude
    {
        /// <summary>
        /// In Amplitude the returned task is already complete: true if the Track call returned,
        /// faulted if it threw.
        /// </summary>
        Task<bool> SendTeachedAppAppliancesAsync(List<ApplianceEventProperties> amplianceAmplitudeEvents);

        Task<bool> SendCommonAppInfosAsync(CommonAppInfoEventProperties commonAppInfoEventProperties);

        Task<bool> SendExecutedChannelAsync(ExecutedChannelEventProperties executedChannelEventsProperties);

        Task<bool> SendTeachedChannelAsync(List<TeachedChannelEventProperties> teachedChannelEventProperties);

        Task<bool> SendPurchasedItemAsync(List<PurchaseItemsEventProperties> purchaseItemsEventProperties);

        Task<bool> SendScreenVisitsAsync(ScreenVisitsEventProperties screenVisitsEventProperties);

        Task<bool> SendOperatorErrorEventsAsync(List<OperatorErrorEventProperties> operatorErrorEventProperties);

        Task<bool> SendOperatorSettingsAsync(OperatorEventSettings operatorEventSettings);

        Task<bool> SendOperatorDiagnosticDataEventAsync(OperatorDiagnosticsDataEventProperties operatorDiagnosticDataEventProperties);

        Task<bool> IdentifyUser(ApplicationProperties applicationProperties);
    }
}
