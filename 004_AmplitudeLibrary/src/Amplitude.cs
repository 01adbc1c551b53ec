using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AmplitudeLibrary.Api;
using AmplitudeSharp;
using AmplitudeLibrary.AmplitudeExtensions;
using AmplitudeLibrary.Api.DiagnosticData;
using AmplitudeLibrary.Api.App;

namespace AmplitudeLibrary
{
    /// <summary>
    /// Facade over AmplitudeService that stamps every outgoing event with the user, device and id
    /// fields of the current ApplicationProperties.
    /// </summary>
    public class Amplitude : Interface.IAmplitude
    {
        private readonly string _apiKey;
        private readonly AmplitudeService _amplitudeService;
        private readonly Stream _persistenceStream;
        private ApplicationProperties _applicationProperties;
        public string ApiKey { get { return _apiKey; } }
        public ApplicationProperties ApplicationProperties { get { return _applicationProperties; } }

        /// <summary>
        /// The constructor identifies the user immediately, so _applicationProperties is set before
        /// any Send method can read it; a null applicationProperties makes the constructor throw on
        /// the Identify conversion.
        /// </summary>
        private Amplitude(string apiKey, string apiEndpoint, ApplicationProperties applicationProperties, Stream eventPersistanceStream = null)
        {
            _apiKey = apiKey;

            // The persistence stream is handed to AmplitudeService at start-up, so events stored
            // there by an earlier Dispose can be picked up again.
            _amplitudeService = AmplitudeService.Initialize(_apiKey, apiEndpoint, null, eventPersistanceStream);
            _persistenceStream = eventPersistanceStream;

            // The returned task is ignored here; a failure in Identify has already been thrown
            // synchronously by the time the task is built, so it surfaces as a constructor
            // exception only if SetException rethrows, otherwise it stays unobserved in the task.
            IdentifyUser(applicationProperties);
        }

        /// <summary>
        /// Use this method to initialize the Amplitude object.
        /// It is best to use this method to instantiate an initialize an amplitude object .
        /// </summary>
        /// <param name="apiKey"></param>
        /// <param name="apiEndpoint"></param>
        /// <param name="eventPersistanceStream"></param>
        /// <returns></returns>
        public static Amplitude Initialize(string apiKey, string apiEndpoint, ApplicationProperties applicationProperties, Stream? eventPersistanceStream = null)
        {
            return new Amplitude(apiKey, apiEndpoint, applicationProperties, eventPersistanceStream);
        }

        /// <summary>
        /// Disposes the AmplitudeService.
        /// Please overgive into the Dispose() function a FileStream
        /// (e.g. amplitude.Dispose(new FileStream("fileUri", FileMode.OpenOrCreate)))
        /// to ensure, that any remaining events will be saved to file instead of lost.
        /// Please use this function, if your app isn't using amplitude event logging for a longer time.
        /// </summary>
        /// <param name="persistanceStream"></param>
        public void Dispose(Stream persistanceStream = null)
        {
            System.Console.WriteLine("Disposing AmplitudeLibrary ");
            // A null stream is passed straight through, so what happens to queued events then is
            // up to AmplitudeService.
            _amplitudeService.Dispose(persistanceStream);
        }

        /// <summary>
        /// This event signals a teached appliances in the app.
        /// While teaching new devices, this event can signal multiple appliance events in one batch.
        /// E.g. teaching a motor for an openness passage, the event contains not only the teached device, but also the teached appliance itself.
        /// </summary>
        /// <param name="applianceAmplitudeEvents"></param>
        /// <returns></returns>
        public Task<bool> SendTeachedAppAppliancesAsync(List<ApplianceEventProperties> applianceAmplitudeEvents)
        {
            // Every event in the batch shares the same ApplicationProperties instance, and each
            // Event constructor overwrites its InsertId, so after the loop it holds the id of the
            // last event only.
            List<AmplitudeLibrary.Api.Event> events = applianceAmplitudeEvents.ConvertAll(applianceAmplitudeEventProperties => new AmplitudeLibrary.Api.Event(AmplitudeConstants.TeachedApplianceEventType,
                _applicationProperties.UserId, _applicationProperties.DeviceId, _applicationProperties.AmplitudeId,
                applianceAmplitudeEventProperties, _applicationProperties));

            // An empty input list still reaches Track, as an empty batch.
            return DoSendBatchEvent(AmplitudeConstants.TeachedApplianceEventType, events);
        }

        /// <summary>
        /// This event signals a error event on an operator.
        /// The information is a combination of the operator and its diagnostics data, like the current major and minor error.
        /// This event is a batch event.
        /// </summary>
        /// <param name="operatorErrorEventsProperties"></param>
        /// <returns></returns>
        public Task<bool> SendOperatorErrorEventsAsync(List<OperatorErrorEventProperties> operatorErrorEventsProperties)
        {
            List<AmplitudeLibrary.Api.Event> events = operatorErrorEventsProperties.ConvertAll(operatorErrorEventProperties => new AmplitudeLibrary.Api.Event(AmplitudeConstants.OperatorErrorsEventType,
                _applicationProperties.UserId, _applicationProperties.DeviceId, _applicationProperties.AmplitudeId,
                operatorErrorEventProperties, _applicationProperties));

            return DoSendBatchEvent(AmplitudeConstants.OperatorErrorsEventType, events);
        }

        /// <summary>
        /// This is the master event for the operators diagnostics data.
        /// This contains a combination of interesting data that the operator contains.
        /// Important: This event is one of the master events for the operator, to count operators indirectly.
        /// </summary>
        /// <param name="operatorDiagnosticDataEventProperties"></param>
        /// <returns></returns>
        public Task<bool> SendOperatorDiagnosticDataEventAsync(OperatorDiagnosticsDataEventProperties operatorDiagnosticDataEventProperties)
        {
            // The diagnostics event is sent alone, not as a batch, so each call yields exactly one
            // event of this type.
            var diagnosticsDataAmplitudeEvent = new AmplitudeLibrary.Api.Event(AmplitudeConstants.OperatorDiagnosticDataEventType,
                _applicationProperties.UserId, _applicationProperties.DeviceId, _applicationProperties.AmplitudeId,
                operatorDiagnosticDataEventProperties, _applicationProperties);

            return DoSendEvent(diagnosticsDataAmplitudeEvent);
        }

        /// <summary>
        /// The initial event in the lifetime of an apps lifecycle
        /// </summary>
        /// <param name="applicationProperties"></param>
        /// <returns></returns>
        public Task<bool> IdentifyUser(ApplicationProperties applicationProperties)
        {
            // RunContinuationsAsynchronously keeps awaiting code from running inline inside
            // SetResult or SetException.
            var completionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Replaced before Identify runs, so even a failed Identify leaves later events stamped
            // with the new properties.
            _applicationProperties = applicationProperties;

            try
            {
                // Identify runs synchronously; the task returned is already completed, true on
                // success or faulted with the caught exception.
                _amplitudeService.Identify(_applicationProperties.ConvertToUserProperties(),
                    _applicationProperties.ConvertToDeviceProperties());
                completionSource.SetResult(true);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                completionSource.SetException(ex);
            }

            return completionSource.Task;
        }

        /// <summary>
        /// This is the master event for the android application.
        /// </summary>
        /// <param name="commonAppInfoEventProperties"></param>
        /// <returns></returns>
        public Task<bool> SendCommonAppInfosAsync(CommonAppInfoEventProperties commonAppInfoEventProperties)
        {
            var commonAppInfoAmplitudeEvent = new AmplitudeLibrary.Api.Event(AmplitudeConstants.CommonAppInfosEventType,
                _applicationProperties.UserId, _applicationProperties.DeviceId, _applicationProperties.AmplitudeId,
                commonAppInfoEventProperties, _applicationProperties);

            return DoSendEvent(commonAppInfoAmplitudeEvent);
        }

        /// <summary>
        /// This event signals a execution of a channel in the app.
        /// </summary>
        /// <param name="executedChannelEventProperties"></param>
        /// <returns></returns>
        public Task<bool> SendExecutedChannelAsync(ExecutedChannelEventProperties executedChannelEventProperties)
        {
            var teachedChannelAmplitudeEvent = new AmplitudeLibrary.Api.Event(AmplitudeConstants.ExecutedChannelEventType,
                _applicationProperties.UserId, _applicationProperties.DeviceId, _applicationProperties.AmplitudeId,
                executedChannelEventProperties, _applicationProperties);

            return DoSendEvent(teachedChannelAmplitudeEvent);
        }

        /// <summary>
        /// This event signals teached channels in the app.
        /// This event is a batch event.
        /// </summary>
        /// <param name="teachedChannelEventsProperties"></param>
        /// <returns></returns>
        public Task<bool> SendTeachedChannelAsync(List<TeachedChannelEventProperties> teachedChannelEventsProperties)
        {
            List<AmplitudeLibrary.Api.Event> events = teachedChannelEventsProperties.ConvertAll(teachedChannelEventProperties => new AmplitudeLibrary.Api.Event(AmplitudeConstants.TeachedChannelEventType,
                _applicationProperties.UserId, _applicationProperties.DeviceId, _applicationProperties.AmplitudeId,
                teachedChannelEventProperties, _applicationProperties));

            return DoSendBatchEvent(AmplitudeConstants.TeachedChannelEventType, events);
        }

        /// <summary>
        /// This event signals purchased items in the app.
        /// </summary>
        /// <param name="purchaseItemsEventsProperties"></param>
        /// <returns></returns>
        public Task<bool> SendPurchasedItemAsync(List<PurchaseItemsEventProperties> purchaseItemsEventsProperties)
        {
            var purchaseItemsAmplitudeEvents = purchaseItemsEventsProperties.ConvertAll(purchaseItemsEventProperties => new AmplitudeLibrary.Api.Event(AmplitudeConstants.PurchaseItemEventType,
                _applicationProperties.UserId, _applicationProperties.DeviceId, _applicationProperties.AmplitudeId,
                purchaseItemsEventProperties, _applicationProperties));

            return DoSendBatchEvent(AmplitudeConstants.PurchaseItemEventType, purchaseItemsAmplitudeEvents);
        }

        /// <summary>
        /// This event signals the view of a new screen in the iOS and android app.
        /// </summary>
        /// <param name="screenVisitsEventProperties"></param>
        /// <returns></returns>
        public Task<bool> SendScreenVisitsAsync(ScreenVisitsEventProperties screenVisitsEventProperties)
        {
            var visistedScreenAmplitudeEvent = new AmplitudeLibrary.Api.Event(AmplitudeConstants.ScreenVisitsEventType,
                _applicationProperties.UserId, _applicationProperties.DeviceId, _applicationProperties.AmplitudeId,
                screenVisitsEventProperties, _applicationProperties);
            return DoSendEvent(visistedScreenAmplitudeEvent);
        }

        public Task<bool> SendOperatorSettingsAsync(OperatorEventSettings operatorEventSettings)
        {
            // The event type is the OperatorSettings constant, not one of the WELTARIO or GTA names in
            // EventType.
            var operatorSetttingsAmpltiudeEvent = new AmplitudeLibrary.Api.Event(AmplitudeConstants.OperatorSettings,
                _applicationProperties.UserId, _applicationProperties.DeviceId, _applicationProperties.AmplitudeId,
                operatorEventSettings, _applicationProperties);

            return DoSendEvent(operatorSetttingsAmpltiudeEvent);
        }

        /// <summary>
        /// Only the event properties are tracked; the ApplicationProperties and InsertId stored on
        /// the Event are not passed to Track here.
        /// </summary>
        private Task<bool> DoSendEvent(AmplitudeLibrary.Api.Event amplitudeEvent)
        {
            var completionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            try
            {
                // The cast to object makes Track receive the properties as a single value rather
                // than picking an overload for the concrete type.
                _amplitudeService.Track(amplitudeEvent.EventIdentification.EventType, (object)amplitudeEvent.EventProperties);
                completionSource.SetResult(true);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                completionSource.SetException(ex);
            }

            // Completed before return: true when Track returned, faulted with the exception
            // otherwise; this says nothing about server delivery.
            return completionSource.Task;
        }

        /// <summary>
        /// All events go under one eventType; the type stored on each Event is not used.
        /// </summary>
        private Task<bool> DoSendBatchEvent(string eventType, List<AmplitudeLibrary.Api.Event> amplitudeEvents)
        {
            var completionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            try
            {
                // The list is converted to List<object> so Track receives the batch as one
                // collection of property objects.
                _amplitudeService.Track(eventType, amplitudeEvents.ConvertAll<object>(singleEvent => singleEvent.EventProperties));
                completionSource.SetResult(true);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                completionSource.SetException(ex);
            }

            return completionSource.Task;
        }
    }
}
