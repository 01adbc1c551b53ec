/*
 * Decides whether Bluetooth Low Energy can be used right now and exposes a warning that describes
 * the first blocking problem. UpdateAsync checks, in a fixed order, support, whether Bluetooth is
 * on, scan permission when location is needed, and then location services. It sets CurrentWarning
 * and raises the interaction on the main thread only when the warning differs, and finally
 * recomputes IsFullyAvailable. Change notifications for availability, permissions and location
 * services all lead into Update, which starts UpdateAsync without awaiting it. Dispose drops the
 * subscriptions and turns later updates into no-ops.
 */
using System;
using System.Threading.Tasks;
using Torvitec.App.Core.Messages;
using Torvitec.App.Core.Services;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Permissions;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Threading.Tasks;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.App.Core.ViewModels;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace Torvitec.BlueControl.Core.Bluetooth
{
	public class BleAvailabilityViewModel : BaseItemViewModel, IDisposable
	{
		/// <summary>
		/// Initial is the default value, so IsFullyAvailable reads false until the first update has
		/// run.
		/// </summary>
		private enum State
		{
			Initial,
			FullyAvailable,
			NotFullyAvailable
		}

		private readonly IBluetoothLowEnergyAvailabilityService _bleAvailability;
		private readonly IBleAvailabilityStateToMessageConverter _stateToMessageConverter;
		private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;
		private readonly IGeolocator _geolocator;
		private readonly IPlatformSettingsService _platformSettings;
		private readonly IPermissionsService _permissionService;
		private readonly IMvxLog _logger;

		/// <summary>
		/// Set to null in Dispose, and UpdateAsync uses that null as its disposed marker.
		/// </summary>
		private DisposablesCollection _disposables;

		private IMvxAsyncCommand _requestEnableCommand;

		private State _state;

		/// <summary>
		/// Raised with each new warning, or with null when the warning is cleared.
		/// </summary>
		private readonly MvxInteraction<BleAvailabilityWarning> _updateAvailabilityWarning =
			new MvxInteraction<BleAvailabilityWarning>();

		private BleAvailabilityWarning _currentWarning;

		public BleAvailabilityViewModel(IBluetoothLowEnergyAvailabilityService bleAvailability,
			IBleAvailabilityStateToMessageConverter stateToMessageConverter, IMvxMainThreadAsyncDispatcher mainThreadDispatcher,
			IGeolocator geolocator, IMvxMessenger messageBus,
			IMvxLogProvider logProvider, IPlatformSettingsService platformSettings, IPermissionsService permissionsService)
		{
			Guard.NotNull(bleAvailability, nameof(bleAvailability));
			Guard.NotNull(stateToMessageConverter, nameof(stateToMessageConverter));
			Guard.NotNull(mainThreadDispatcher, nameof(mainThreadDispatcher));
			Guard.NotNull(geolocator, nameof(geolocator));
			Guard.NotNull(logProvider, nameof(logProvider));
			Guard.NotNull(platformSettings, nameof(platformSettings));
			Guard.NotNull(permissionsService, nameof(permissionsService));

			_bleAvailability = bleAvailability;
			_stateToMessageConverter = stateToMessageConverter;
			_mainThreadDispatcher = mainThreadDispatcher;
			_geolocator = geolocator;
			_platformSettings = platformSettings;
			_permissionService = permissionsService;
			_logger = logProvider.GetLogFor(this);

			// Weak subscriptions keep the services from holding this view model alive. All three
			// sources trigger the same re-evaluation.
			_disposables = new DisposablesCollection(false)
			{
				new MvxWeakEventSubscription<IBluetoothLowEnergyAvailabilityService>(_bleAvailability, nameof(_bleAvailability.StateChanged),
					(sender, args) => { Update(); }),
				new MvxWeakEventSubscription<IPermissionsService>(_permissionService, nameof(_permissionService.PermissionsChanged),
					(sender, args) => { Update(); }),
				messageBus.Subscribe<LocationServiceAvailabilityChangedMessage>(message => { Update(); })
			};
		}

		public IMvxInteraction<BleAvailabilityWarning> UpdateAvailabilityWarningInteraction => _updateAvailabilityWarning;

		/// <summary>
		/// The command is created lazily once and reused. Every warning built by CreateWarning
		/// therefore carries the same command instance, which keeps warning equality stable across
		/// updates.
		/// </summary>
		public IMvxAsyncCommand RequestEnableCommand =>
			_requestEnableCommand ?? (_requestEnableCommand = new MvxAsyncCommand(TriggerRequestEnable));

		/// <summary>
		/// On a virtual device BLE counts as available and enabled, so these checks pass without
		/// Bluetooth hardware.
		/// </summary>
		private bool BleIsAvailable => DeviceInfo.DeviceType == DeviceType.Virtual || _bleAvailability.IsAvailable;

		private bool BleIsEnabled => DeviceInfo.DeviceType == DeviceType.Virtual || _bleAvailability.IsEnabled;

		/// <summary>
		/// False for both Initial and NotFullyAvailable.
		/// </summary>
		public bool IsFullyAvailable => _state == State.FullyAvailable;

		public BleAvailabilityWarning CurrentWarning
		{
			get => _currentWarning;
			private set => SetProperty(ref _currentWarning, value);
		}

		public async Task UpdateAsync()
		{
			if (_disposables == null)
			{
				// Disposed
				return;
			}

			// The checks run from most basic to most specific and stop at the first failure. For
			// example, with Bluetooth off and location services disabled, only the
			// BluetoothDeactivated warning is shown.
			if (!BleIsAvailable)
			{
				_logger.Info("BLE Availability: BLE is generally not supported");
				UpdateAvailabilityWarning(BleAvailabilityState.NotSupported);
			}
			else if (!BleIsEnabled)
			{
				_logger.Info("BLE Availability: Bluetooth is not enabled");
				UpdateAvailabilityWarning(BleAvailabilityState.BluetoothDeactivated);
			}
			else if (_bleAvailability.RequiresLocationServices &&
					 !await _permissionService
						  .IsPermissionGranted(PermissionSet.BluetoothScan)
						  .ConfigureAwait(false))
			{
				_logger.Info("BLE Availability: Location services are required but permissions are missing");
				UpdateAvailabilityWarning(BleAvailabilityState.LocationPermissionDenied);
			}
			else if (_bleAvailability.RequiresLocationServices && !_geolocator.IsGeolocationEnabled)
			{
				_logger.Info("BLE Availability: Location services are required but are disabled");
				UpdateAvailabilityWarning(BleAvailabilityState.LocationServicesDisabled);
			}
			else
			{
				// Recovery is logged only when a warning was actually showing, not on every
				// healthy update.
				if (CurrentWarning != null)
				{
					_logger.Info("BLE Availability: Everything is OK again");
				}

				RemoveAvailabilityWarning();
			}

			// Runs after whichever branch was taken. It queries the permission again rather than
			// reusing the result above.
			await UpdateIsFullyAvailable().ConfigureAwait(false);
		}

		public void Dispose()
		{
			// Nulling the collection marks the view model as disposed for UpdateAsync, and a
			// second Dispose does nothing.
			_disposables?.Dispose();
			_disposables = null;
		}

		private void Update()
		{
			// Event handlers cannot await, so the task is started here and its failures are handed
			// to InterceptFailures.
			UpdateAsync().InterceptFailures();
		}

		private void UpdateAvailabilityWarning(BleAvailabilityState availabilityState)
		{
			UpdateAvailabilityWarning(CreateWarning(availabilityState));
		}

		private void UpdateAvailabilityWarning(BleAvailabilityWarning warning)
		{
			// Uses the overloaded ==, so a rebuilt warning with the same message, action text and
			// command counts as unchanged and raises nothing. Two nulls also return here, so
			// clearing twice is silent.
			if (CurrentWarning == warning)
			{
				// We use the same warning -> Do not update
				return;
			}

			CurrentWarning = warning;
			// CurrentWarning is set on the calling thread, and only raising the interaction is
			// dispatched to the main thread.
			_mainThreadDispatcher.ExecuteOnMainThreadAsync(() => _updateAvailabilityWarning.Raise(warning), true);
		}

		private BleAvailabilityWarning CreateWarning(BleAvailabilityState availabilityState)
		{
			// NotSupported builds a warning with UserResolvable false and no command. The other
			// three states attach a localized action label and RequestEnableCommand.
			switch (availabilityState)
			{
				case BleAvailabilityState.NotSupported:
					return new BleAvailabilityWarning(_stateToMessageConverter.Convert(availabilityState));

				case BleAvailabilityState.LocationPermissionDenied:
					return new BleAvailabilityWarning(_stateToMessageConverter.Convert(availabilityState),
						Strings.ActionGrantPermission, RequestEnableCommand);

				case BleAvailabilityState.LocationServicesDisabled:
					return new BleAvailabilityWarning(_stateToMessageConverter.Convert(availabilityState),
						Strings.ActionTurnOnLocationServices, RequestEnableCommand);

				case BleAvailabilityState.BluetoothDeactivated:
					return new BleAvailabilityWarning(_stateToMessageConverter.Convert(availabilityState),
						Strings.ActionTurnOnBluetooth, RequestEnableCommand);

				// Any other state throws.
				default:
					throw new ArgumentOutOfRangeException($"Value {availabilityState} " +
														  "+ is not valid state for creation of a BleAvailabilityWarning");
			}
		}

		private void RemoveAvailabilityWarning()
		{
			// The cast selects the warning overload, and null clears CurrentWarning and raises the
			// interaction with null.
			UpdateAvailabilityWarning((BleAvailabilityWarning)null);
		}

		private async Task UpdateIsFullyAvailable()
		{
			// Repeats the UpdateAsync conditions without building a warning. For example, BLE
			// enabled and location needed, with geolocation on but permission not granted, gives
			// NotFullyAvailable.
			var isFullyAvailable = BleIsAvailable && BleIsEnabled;

			if (_bleAvailability.RequiresLocationServices)
			{
				// && short-circuits, so the permission is queried only when geolocation is
				// enabled.
				isFullyAvailable &= _geolocator.IsGeolocationEnabled &&
									await _permissionService.IsPermissionGranted(PermissionSet.BluetoothScan).ConfigureAwait(false);
			}

			var state = isFullyAvailable ? State.FullyAvailable : State.NotFullyAvailable;
			// Passing the IsFullyAvailable name makes the change notification name the public
			// property rather than the private field.
			SetProperty(ref _state, state, nameof(IsFullyAvailable));
		}

		private async Task TriggerRequestEnable()
		{
			// The target settings page is chosen from the live state at the moment the command
			// runs, not from the displayed warning.
			var serviceName = await PlatformServiceForCurrentState().ConfigureAwait(false);
			await _platformSettings.RequestEnableServiceAsync(serviceName).ConfigureAwait(false);
		}

		private async Task<PlatformServiceName> PlatformServiceForCurrentState()
		{
			// Uses the same priority as UpdateAsync: Bluetooth first, then the app settings for
			// the permission, otherwise location services. The NotSupported warning has no
			// command, so this method never sees that case.
			if (!BleIsEnabled)
			{
				return PlatformServiceName.Bluetooth;
			}

			if (!await _permissionService.IsPermissionGranted(PermissionSet.BluetoothScan).ConfigureAwait(false))
			{
				return PlatformServiceName.AppSettings;
			}

			return PlatformServiceName.LocationServices;
		}
	}
}
