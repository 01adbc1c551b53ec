/*
 * Tracks whether Bluetooth Low Energy can be used right now, and exposes one current warning plus
 * an IsFullyAvailable flag for the UI. The constructor subscribes to app lifetime events, BLE
 * state changes, permission changes and three messenger messages. Each of these funnels into
 * Update, which starts UpdateAsync without awaiting it. UpdateAsync picks the first failing
 * condition as the warning and then recomputes the flag. Warning changes are stored in
 * CurrentWarning and also raised on the main thread through an interaction. Dispose drops the
 * subscriptions and turns any later update into a no-op.
 */
using System;
using System.Threading.Tasks;
using Torvitec.BleApp.Core.Messages;
using Torvitec.App.Core;
using Torvitec.App.Core.Messages;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Threading.Tasks;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Microsoft.Extensions.Logging;
using AmplitudeLibrary;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class BleAvailabilityViewModel : BaseItemViewModel, IDisposable
    {
        private readonly IBluetoothLowEnergyAvailabilityService _bleAvailability;
        private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;
        private readonly IPlatformSettingsService _platformSettings;
        private readonly IPermissionsService _permissionService;
        private readonly ILogger _logger;
        private readonly IEssentialsDeviceInfoService _essentialsDeviceInfoService;

        /// <summary>
        /// Holds every subscription made in the constructor. It becomes null after Dispose, and
        /// UpdateAsync treats null as the signal to stop working.
        /// </summary>
        private DisposablesCollection? _disposables;

        private IMvxAsyncCommand? _requestEnableCommand;

        /// <summary>
        /// Starts as Initial, so IsFullyAvailable reads false until the first update has finished.
        /// </summary>
        private State _state;
        private BleAvailabilityWarning? _currentWarning;

        /// <summary>
        /// Raised with the new warning, or with null when the problem is gone, so a view can show
        /// or hide its notice.
        /// </summary>
        private readonly MvxInteraction<BleAvailabilityWarning?> _updateAvailabilityWarning = new MvxInteraction<BleAvailabilityWarning?>();

        public BleAvailabilityViewModel(
            IBluetoothLowEnergyAvailabilityService bleAvailability,
            IMvxMainThreadAsyncDispatcher mainThreadDispatcher,
            IMvxMessenger messageBus,
            IMvxLifetime appLifetime,
            ILogger logger,
            IPlatformSettingsService platformSettings,
            IPermissionsService permissionsService,
            IEssentialsDeviceInfoService essentialsDeviceInfoService)
        {
            Guard.NotNull(bleAvailability, nameof(bleAvailability));
            Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));
            Guard.NotNull(appLifetime, nameof(appLifetime));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(platformSettings, nameof(platformSettings));
            Guard.NotNull(permissionsService, nameof(permissionsService));
            Guard.NotNull(essentialsDeviceInfoService, nameof(essentialsDeviceInfoService));

            _bleAvailability = bleAvailability;
            _mainThreadDispatcher = mainThreadDispatcher;
            _platformSettings = platformSettings;
            _permissionService = permissionsService;
            _logger = logger;
            _essentialsDeviceInfoService = essentialsDeviceInfoService;

            // Every handler ignores its event arguments and simply asks for a full re-evaluation.
            // Saving or deleting an appliance triggers the same re-check as a Bluetooth or
            // permission change.
            _disposables = new DisposablesCollection(false)
            {
                new MvxWeakEventSubscription<IMvxLifetime, MvxLifetimeEventArgs>(appLifetime, "LifetimeChanged", OnLifetimeChanged),
                new MvxWeakEventSubscription<IBluetoothLowEnergyAvailabilityService>(_bleAvailability, "StateChanged", (sender, args) =>
                {
                    Update();
                }),
                new MvxWeakEventSubscription<IPermissionsService>(_permissionService, "PermissionsChanged", (sender, args) =>
                {
                    Update();
                }),
                messageBus.Subscribe<LocationServiceAvailabilityChangedMessage>(message =>
                {
                    Update();
                }),
                messageBus.Subscribe<AppliancePersistedMessage>(message =>
                {
                    Update();
                }),
                messageBus.Subscribe<ApplianceDeletedMessage>(message =>
                {
                    Update();
                }),
            };
        }

        public IMvxInteraction<BleAvailabilityWarning?> UpdateAvailabilityWarningInteraction => _updateAvailabilityWarning;

        /// <summary>
        /// Created once on first access. It opens the platform settings page that matches the
        /// problem currently detected.
        /// </summary>
        public IMvxAsyncCommand RequestEnableCommand => _requestEnableCommand ??= new MvxAsyncCommand(TriggerRequestEnable);

        public bool IsFullyAvailable => _state == State.FullyAvailable;

        public BleAvailabilityWarning? CurrentWarning
        {
            get => _currentWarning;
            private set => SetProperty(ref _currentWarning, value);
        }

        /// <summary>
        /// Checks run in priority order and only the first failure is reported: no BLE support,
        /// then Bluetooth off, then scan permission missing, then location services off. For
        /// example, with Bluetooth off and the permission missing, only BleDisabled is shown. Only
        /// the no-support case is raised as not user resolvable.
        /// </summary>
        public async Task UpdateAsync()
        {
            // After Dispose, a late event or a call still pending returns here without touching
            // any state.
            if (_disposables is null)
            {
                return;
            }

            if (_bleAvailability.IsAvailable == false)
            {
                _logger.LogInformation($"BLE Availability: BLE is generally not supported");
                UpdateAvailabilityWarning(Strings.BleUnavailable);
            }
            else if (_bleAvailability.IsEnabled == false)
            {
                _logger.LogInformation($"BLE Availability: Bluetooth is not enabled");
                UpdateAvailabilityWarning(Strings.BleDisabled, userResolvable: true);
            }
            else if (_bleAvailability.RequiresLocationServices && await _permissionService.IsPermissionGranted(PermissionSetTelnoTra.BluetoothScan).ConfigureAwait(false) == false)
            {
                _logger.LogInformation($"BLE Availability: Location services are required but permissions are missing");
                UpdateAvailabilityWarning(Strings.BleLocationservicesDenied, userResolvable: true);
            }
            else if (_bleAvailability.RequiresLocationServices && _essentialsDeviceInfoService.IsLocationEnabled == false)
            {
                _logger.LogInformation($"BLE Availability: Location services are required but are disabled");
                UpdateAvailabilityWarning(Strings.BleLocationservicesDisabled, userResolvable: true);
            }
            else
            {
                // Logs a recovery only when a warning was actually showing before.
                if (CurrentWarning != null)
                {
                    _logger.LogInformation($"BLE Availability: Everything is OK again");
                }
                RemoveAvailabilityWarning();
            }
            // Runs on every pass, whichever warning branch was taken, so the flag and the warning
            // are recomputed together.
            await UpdateIsFullyAvailable().ConfigureAwait(false);
        }

        public void Dispose()
        {
            _disposables?.Dispose();
            _disposables = null;
        }

        /// <summary>
        /// Fire-and-forget entry point shared by all subscriptions. Nothing serializes calls, so
        /// several updates can overlap.
        /// </summary>
        private void Update()
        {
            // No need to await, as we don't want to block UI.
            UpdateAsync().InterceptFailures();
        }

        private void OnLifetimeChanged(object? sender, MvxLifetimeEventArgs e)
        {
            // Re-evaluates when the app comes back to the foreground, because Bluetooth or
            // permissions may have been changed in system settings meanwhile.
            if (e.LifetimeEvent == MvxLifetimeEvent.ActivatedFromDisk || e.LifetimeEvent == MvxLifetimeEvent.ActivatedFromMemory)
            {
                Update();
            }
        }

        /// <summary>
        /// userResolvable defaults to false, which the caller uses only for the
        /// hardware-unsupported case.
        /// </summary>
        private void UpdateAvailabilityWarning(string message, bool userResolvable = false)
        {
            Guard.NotNull(message, nameof(message));

            UpdateAvailabilityWarning(new BleAvailabilityWarning(message, userResolvable));
        }

        private void UpdateAvailabilityWarning(BleAvailabilityWarning? warning)
        {
            // Only the null-to-null case is skipped, so repeated "all OK" passes raise nothing. A
            // non-null warning is assigned and raised again on every call.
            if (CurrentWarning == warning && warning == null)
            {
                return;
            }

            CurrentWarning = warning;

            // Return immediately, because the caller might be synchronous to the model.
            _mainThreadDispatcher.ExecuteOnMainThreadAsync(() => _updateAvailabilityWarning.Raise(warning));
        }

        private void RemoveAvailabilityWarning()
        {
            UpdateAvailabilityWarning(null);
        }

        /// <summary>
        /// Repeats the conditions of UpdateAsync as one boolean. For example, if BLE is available
        /// and enabled but location is required and switched off, the result is NotFullyAvailable.
        /// Because &amp; is used here, the permission check is still awaited even when the left
        /// side is already false.
        /// </summary>
        private async Task UpdateIsFullyAvailable()
        {
            bool isFullyAvailable = _bleAvailability.IsAvailable && _bleAvailability.IsEnabled;
            if (_bleAvailability.RequiresLocationServices)
            {
                isFullyAvailable = isFullyAvailable & (_essentialsDeviceInfoService.IsLocationEnabled && await _permissionService.IsPermissionGranted(PermissionSetTelnoTra.BluetoothScan).ConfigureAwait(false));
            }

            State state = isFullyAvailable ? State.FullyAvailable : State.NotFullyAvailable;
            // Raises the change under the name IsFullyAvailable, since _state is what backs that
            // property.
            SetProperty(ref _state, state, nameof(IsFullyAvailable));
        }

        private async Task TriggerRequestEnable()
        {
            var serviceName = await PlatformServiceForCurrentState().ConfigureAwait(false);

            await _platformSettings.RequestEnableServiceAsync(serviceName).ConfigureAwait(false);
        }

        /// <summary>
        /// Chooses the settings page in this order: Bluetooth off leads to the Bluetooth settings,
        /// and a denied scan permission leads to the app settings. Anything else falls through to
        /// the location service settings.
        /// </summary>
        private async Task<PlatformServiceName> PlatformServiceForCurrentState()
        {
            if (_bleAvailability.IsEnabled == false)
            {
                return PlatformServiceName.BluetoothService;
            }
            if (await _permissionService.IsPermissionGranted(PermissionSetTelnoTra.BluetoothScan).ConfigureAwait(false) == false)
            {
                return PlatformServiceName.AppSettings;
            }
            // Technically already handled, but who knows...
            return PlatformServiceName.LocationService;
        }

        /// <summary>
        /// Initial only exists before the first completed update; after that the state is one of
        /// the other two values.
        /// </summary>
        private enum State
        {
            Initial,
            FullyAvailable,
            NotFullyAvailable,
        }
    }
}
