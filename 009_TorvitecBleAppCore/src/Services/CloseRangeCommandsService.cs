namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.App.Core.Interfaces;
    using Torvitec.App.Core.Messages;
    using Torvitec.App.Core.Services;
    using Torvitec.App.Core.Threading;
    using Torvitec.BleApp.Core.BlueConnect.Api;
    using Torvitec.BleApp.Core.Commands;
    using Torvitec.BleApp.Core.Configurations;
    using Torvitec.BleApp.Core.Exceptions;
    using Torvitec.BleApp.Core.Messages;
    using Torvitec.BleApp.Core.Models;
    using Torvitec.Core;
    using Torvitec.Core.Collections.ObjectModel;
    using Torvitec.Core.Linq;
    using Torvitec.Core.Threading.Tasks;
    using MvvmCross.IoC;
    using MvvmCross.Logging;
    using MvvmCross.Plugin.Messenger;
    using Torvitec.App.Core.Extensions.Platform.Logging;
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Torvitec.App.Core.Input;

    /// <summary>
    /// Close range commands service.
    /// </summary>
    public class CloseRangeCommandsService : ICloseRangeCommandsService
    {
        /// <summary>
        /// The composite disposable of this service.
        /// </summary>
        private readonly DisposablesCollection _disposables =
            new DisposablesCollection(false); 

        /// <summary>
        /// The cancellation tokens of appliances.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> 
            _applianceObservanceCancellations =
            new ConcurrentDictionary<Guid, CancellationTokenSource>();

        /// <summary>
        /// The service for handling the device enlisting to the users appliance list.
        /// </summary>
        private readonly IAppliancesService _appliancesService;

        /// <summary>
        /// The service to grab information about the applications state.
        /// </summary>
        private readonly IAppStateInfoService _appStateInfo;

        /// <summary>
        /// The application configuration.
        /// </summary>
        private readonly IApplicationConfiguration _applicationConfiguration;

        /// <summary>
        /// The service for handling local notifications.
        /// </summary>
        private readonly IApplianceNotificationService _notificationService;

        /// <summary>
        /// The platform task factory.
        /// </summary>
        private readonly IPlatformTaskFactory _platformTaskFactory;

        /// <summary>
        /// The log.
        /// </summary>
        private readonly IMvxLog _log;

        /// <summary>
        /// Gets the IoC provider.
        /// </summary>
        private readonly IMvxIoCProvider _iocProvider;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CloseRangeCommandsService"/> class.
        /// </summary>
        /// <param name="appliancesService">The appliances service.</param>
        /// <param name="appStateInfo">The state of the app.</param>
        /// <param name="applicationConfiguration">The application configuration.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="platformTaskFactory">The platform task factory.</param>
        /// <param name="iocProvider">The iocProvider.</param>
        /// <param name="messageBus">The message bus.</param>
        /// <param name="logProvider">The log.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public CloseRangeCommandsService(
            IAppliancesService appliancesService,
            IAppStateInfoService appStateInfo,
            IApplicationConfiguration applicationConfiguration,
            IApplianceNotificationService notificationService,
            IPlatformTaskFactory platformTaskFactory,
            IMvxIoCProvider iocProvider,
            IMvxMessenger messageBus,
            IMvxLogProvider logProvider)
        {
            Guard.NotNull(appliancesService, nameof(appliancesService));
            Guard.NotNull(appStateInfo, nameof(appStateInfo));
            Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
            Guard.NotNull(notificationService, nameof(notificationService));
            Guard.NotNull(platformTaskFactory, nameof(platformTaskFactory));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(logProvider, nameof(logProvider));

            _appliancesService = appliancesService;
            _appStateInfo = appStateInfo;
            _applicationConfiguration = applicationConfiguration;
            _notificationService = notificationService;
            _platformTaskFactory = platformTaskFactory;
            _log = logProvider.GetLogFor(this);
            _iocProvider = iocProvider;

            // The subscription tokens are kept in the disposables collection so that Dispose ends
            // all four subscriptions; a message bus subscription lives only as long as its token
            // is held.
            _disposables.Add(
                messageBus.Subscribe<ApplianceEnteredProximityMessage>(
                    OnApplianceEnteredProximityMessage));
            _disposables.Add(
                messageBus.Subscribe<ApplianceLeftProximityMessage>(
                    OnApplianceLeftProximityMessage));
            _disposables.Add(
                messageBus.Subscribe<ApplicationResumedMessage>(
                    OnApplicationResumedMessage));
            _disposables.Add(
                messageBus.Subscribe<NotificationTriggerRelaisMessage>(
                    OnNotificationTriggerRelaisMessage));
        }

        /// <summary>
        /// Dispose all resources used.
        /// </summary>
        public void Dispose() => _disposables.Dispose();

        /// <summary>
        /// Called when the application enters the proximity of a appliance.
        /// </summary>
        /// <param name="message"></param>
        /// <exception cref="ArgumentNullException">message</exception>
        private void OnApplianceEnteredProximityMessage(ApplianceEnteredProximityMessage message)
        {
            Guard.NotNull(message, nameof(message));

            var appliance = message.Appliance;

            // The token is taken before the work starts, so a later leave or resume message that
            // cancels the entry for this appliance also stops the signal strength wait below.
            CancellationToken cancellationToken =
                CancellationTokenForDevice(appliance);

            // This is fire and forget: the handler does not await, and failures are only
            // intercepted, so nothing here sees whether a notification was scheduled.
            NotifyApplianceEntered(
                    appliance,
                    message.Device,
                    cancellationToken)
                .InterceptFailures();
        }

        /// <summary>
        /// Called when the application leaves the proximity of a appliance.
        /// </summary>
        /// <param name="message"></param>
        /// <exception cref="ArgumentNullException">message</exception>
        private void OnApplianceLeftProximityMessage(ApplianceLeftProximityMessage message)
        {
            Guard.NotNull(message, nameof(message));

            var appliance = message.Appliance;
            // Cancelling first stops any pending signal strength wait, so no notification can be
            // created after the leave message has closed the current one.
            CancelCancellationTokensForDevice(appliance);
            NotifyApplianceLeft(message.Appliance);
        }

        /// <summary>
        /// Called when the application notify from a given relay.
        /// </summary>
        /// <param name="message"></param>
        private void OnNotificationTriggerRelaisMessage(NotificationTriggerRelaisMessage message)
        {
            Guard.NotNull(message, nameof(message));
            
            TriggerRelay(
                    message.ApplianceID,
                    message.ChannelAction)
                .InterceptFailures();
        }

        /// <summary>
        /// Called when the application gets resumed.
        /// </summary>
        /// <param name="message"></param>
        private void OnApplicationResumedMessage(ApplicationResumedMessage message)
        {
            Guard.NotNull(message, nameof(message));
            // Once the app is in front, no notification may stay open or still be pending, so
            // every observation is cancelled along with closing the shown notifications.
            _notificationService.CloseAllNotifications();
            this.CancelAllCancellationTokens();
        }

        /// <summary>
        /// Notifies the application has entered a appliance proximity.
        /// </summary>
        /// <param name="appliance">The appliance.</param>
        /// <param name="device">The device.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task NotifyApplianceEntered(
            IAppliance appliance,
            SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces.IDevice device,
            CancellationToken cancellationToken = default)
        {
            Guid deviceId = appliance.DeviceId;
            using (_platformTaskFactory.StartNewBackgroundTask())
            {
                if (appliance.UserConfiguration == null)
                {
                    _log.Trace(
                        $"Scheduling no close range notification for appliance {deviceId} as " +
                        "the appliance has no user configuration");
                    return;
                }

                if (!appliance.UserConfiguration.SendNotifications)
                {
                    _log.Trace(
                        $"Scheduling no close range notification for appliance {deviceId} as " +
                        "the user did not enable this feature");
                    return;
                }

                // This is checked here and again after the wait, because the app can come to the
                // foreground while the signal strength is still too low.
                if (_appStateInfo.IsRunningInForeground)
                {
                    _log.Trace(
                        $"Scheduling no close range notification for appliance {deviceId} as " +
                        "the app is currently running in foreground");
                    return;
                }

                _log.Trace(
                    $"Waiting that signal strength is sufficient for automatic command for " +
                    $"appliance {deviceId}. Current is {device.SignalStrength}, expects " +
                    $"{_applicationConfiguration.CloseRangeNotificationBleSignalStrengthThreshold}");
                // This can wait indefinitely; it ends only when the signal reaches the threshold
                // or the token is cancelled, and cancellation yields false.
                if (!await SignalStrengthSufficientForAutomaticCommand(
                        appliance, device, cancellationToken).ConfigureAwait(false))
                {
                    _log.Debug("Signal strength is not sufficient for automatic command");
                    return;
                }
                
                if (_appStateInfo.IsRunningInForeground)
                {
                    _log.Trace(
                        $"Scheduling no close range notification for appliance {deviceId} as " +
                        "the app is currently running in foreground");
                    return;
                }

                _log.Trace($"Scheduling close range notification for appliance {deviceId}");
                
                // The tokens are cancelled only after the notification exists, so one entering of
                // proximity gives at most one notification and a later enter message starts a
                // fresh token.
                await _notificationService.CreateNotificationForAppliance(appliance, device)
                    .ConfigureAwait(false);

                CancelCancellationTokensForDevice(appliance);
            }
        }

        /// <summary>
        /// Notifies the application has left a appliance proximity.
        /// </summary>
        /// <param name="appliance">The appliance.</param>
        private void NotifyApplianceLeft(IAppliance appliance)
        {
            using (_platformTaskFactory.StartNewBackgroundTask())
            {
                _notificationService.CloseNotificationForAppliance(appliance);
            }
        }

        /// <summary>
        /// Triggers the given relay of an appliance.
        /// </summary>
        /// <param name="applianceID">The ID of appliance.</param>
        /// <param name="relayIdentifier">The relay to be triggered.</param>
        private async Task TriggerRelay(
            Guid applianceID,
            SAL.BlueConnect.API.Devices.DeviceAction relayIdentifier)
        {
            using (_platformTaskFactory.StartNewBackgroundTask())
            {
                _log.Trace($"Triggering relay {relayIdentifier} for appliance {applianceID}");

                // The notification is closed before the command runs, so the user cannot tap it a
                // second time while the relay is being triggered.
                await _notificationService.CloseNotificationForAppliance(applianceID)
                    .ConfigureAwait(false);

                // If no known device has this ID, appliance is null and is passed to the request
                // as it is.
                IAppliance appliance = _appliancesService.KnownDevices.FirstOrDefault(
                    a => a.DeviceId == applianceID);

                var request = new ExecuteChannelAsyncCommand.Request(appliance, relayIdentifier, ChannelExecutionSource.CloseRangeNotification);

                ExecuteChannelAsyncCommand command = 
                    CommandFactory.Default.Create<ExecuteChannelAsyncCommand>();

                // Exceptions from the command go to the exception display handler instead of the
                // caller, which only intercepts failures.
                await _iocProvider.IoCConstruct<TaskExceptionDisplay>()
                    .HandleExceptionsAsync(
                        () => command.ExecuteAsync(request)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Awaits the best conditions for automatic commands.
        /// </summary>
        /// <param name="appliance">The appliance.</param>
        /// <param name="device">The device.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <exception cref="ArgumentNullException">
        /// appliance
        /// or
        /// appliance.UserConfiguration
        /// or
        /// device
        /// </exception>
        private Task<bool> SignalStrengthSufficientForAutomaticCommand(
            IAppliance appliance,
            SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces.IDevice device,
            CancellationToken cancellationToken = default)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(appliance.UserConfiguration, nameof(appliance.UserConfiguration));
            Guard.NotNull(device, nameof(device));

            sbyte signalThreshold = _applicationConfiguration
                .CloseRangeNotificationBleSignalStrengthThreshold;

            // Signal strength is compared as an sbyte, so a value at or above the threshold
            // counts; for a threshold of -60, a reading of -55 passes at once and -70 waits.
            if (device.SignalStrength >= signalThreshold)
            {
                return Task.FromResult(true);
            }

            var completion = new TaskCompletionSource<bool>();
            SignalStrengthListener listener = _iocProvider.IoCConstruct<SignalStrengthListener>();

            listener.ListenTo(device);
            listener.SignalStrengthChanged += (sender, args) =>
            {
                if (args.SignalStrength >= signalThreshold)
                {
                    _log.Debug($"Device {appliance.DeviceId} has a signal strength of {args.SignalStrength}, " +
                        "sufficient for an automatic command");
                    listener.Dispose();
                    completion?.TrySetResult(true);
                    // Both the listener handler and the cancellation callback clear this variable,
                    // so whichever of them runs first sets the result and the other does nothing.
                    completion = null; //To ensure that the result gets only setted one.
                }
                else
                {
                    _log.Debug($"Device {appliance.DeviceId} has a signal strength of {args.SignalStrength}, " +
                        "not sufficient for an automatic command");
                }
            };
            // The registration is not disposed, so the callback stays attached to the token until
            // the token source is cancelled or collected.
            cancellationToken.Register(
                () =>
                {
                    listener.Dispose();
                    completion?.TrySetResult(false); //this is only to ensure that the cancellation
                                                     //token gets disposed in the task factory
                    completion = null;
                });

            return completion.Task;
        }

        /// <summary>
        /// Gets or creates a cancellation token for the devices cancellation list.
        /// This includes the cancellation of the closerange notification observation as well as the
        /// this services cancellation.
        /// </summary>
        /// <param name="appliance">The appliance.</param>
        /// <exception cref="ArgumentNullException">appliance</exception>
        private CancellationToken CancellationTokenForDevice(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));

            // One source is kept per DeviceId, and repeated enter messages share the same source
            // until it is cancelled and removed.
            CancellationToken applianceToken = _applianceObservanceCancellations.GetOrAdd(
                appliance.DeviceId,
                _ => new CancellationTokenSource()).Token;

            if (!appliance.InternalId.HasValue)
            {
                return applianceToken;
            }

            // With an InternalId, a second source is kept under that ID and linked to the first,
            // so cancelling either one cancels the token that is returned.
            CancellationToken deviceConnectionToken = _applianceObservanceCancellations.GetOrAdd(
                appliance.InternalId.Value, 
                _ => new CancellationTokenSource()).Token;

            return CancellationTokenSource.CreateLinkedTokenSource(
                applianceToken, deviceConnectionToken).Token;
        }

        /// <summary>
        /// Cancels the appliance observance cancellations in the
        /// <see cref="_applianceObservanceCancellations"/> list for
        /// a given appliance.
        /// </summary>
        /// <param name="appliance">The appliance.</param>
        /// <exception cref="ArgumentNullException">appliance</exception>
        private void CancelCancellationTokensForDevice(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));
            CancelCancellationTokenForDeviceId(appliance.DeviceId);

            // possible open connection for this appliance
            if (appliance.InternalId.HasValue)
            {
                CancelCancellationTokenForDeviceId(appliance.InternalId.Value);
            }
        }

        /// <summary>
        /// Cancels and removes a DeviceId in the ApplianceObservanceCancellations from this class
        /// </summary>
        /// <param name="deviceId">the ID of the deivce</param>
        private void CancelCancellationTokenForDeviceId(Guid deviceId)
        {
            // Guard.NotEmpty rejects an empty Guid, so an appliance whose DeviceId is empty throws
            // here.
            Guard.NotEmpty(deviceId, nameof(deviceId));
            // try to retrieve token for appliance and remove it from source
            if (_applianceObservanceCancellations.TryRemove(
                    deviceId,
                    out CancellationTokenSource source))
            {
                _log.Trace($"Stopping close range notification observation of device {deviceId}");
                // The entry is removed before Cancel runs, so the next GetOrAdd for this ID
                // creates a new source that is not yet cancelled.
                source.Cancel();
            }
        }

        /// <summary>
        /// Cancels all appliance observance cancellations in the
        /// <see cref="_applianceObservanceCancellations"/> list.
        /// </summary>
        private void CancelAllCancellationTokens()
        {
            // Keys takes a snapshot of the dictionary, so removing entries inside the loop does
            // not break the enumeration.
            foreach (var deviceId in _applianceObservanceCancellations.Keys)
            {
                CancelCancellationTokenForDeviceId(deviceId);
            }
        }
    }
}
