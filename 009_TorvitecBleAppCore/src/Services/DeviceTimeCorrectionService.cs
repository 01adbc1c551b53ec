/*
 * Sets a connected appliance's clock when it comes into proximity and asks for the time. Proximity
 * messages from the messenger start SetDeviceTimeIfNeccessaryAsync, which runs
 * ShouldAttemptDeviceTimeCorrection and then writes the time while holding the scanner's command
 * lock. Authentication and error failures are counted per device id in a dictionary shared under a
 * lock. Once a device's count reaches the configured maximum, attempts for it are skipped until a
 * significant data change for that appliance clears the count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Plugin.Messenger;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using UTIL.StateReportHandling;

namespace Torvitec.BleApp.Core.Services
{
	public class DeviceTimeCorrectionService : IDisposable
	{
		private readonly IDeviceScannerService _deviceScannerService;
		private readonly IApplianceSettingsService _applianceSettingsService;
		private readonly IKeyChainService _keyChainService;
		private readonly IApplicationConfiguration _applicationConfiguration;
		private readonly IAppStateInfoService _appStateInfo;
		private readonly IEssentialsDeviceInfoService _deviceInfo;
		private readonly ILogger _loggger;
		/// <summary>
		/// Failure counts keyed by DeviceId. Every read and write happens inside a lock on this
		/// dictionary, because the message handlers and direct callers of the public methods all
		/// reach it.
		/// </summary>
		private readonly Dictionary<Guid, ushort> _failureCounts = new Dictionary<Guid, ushort>();

		/// <summary>
		/// Kept so Dispose can end the subscriptions. Setting them to null makes a second Dispose
		/// do nothing.
		/// </summary>
		private IDisposable _applianceInProximityMessageSubscription;
		private IDisposable _significantDataChangeSubscription;

		public DeviceTimeCorrectionService(IDeviceScannerService deviceScannerService, IApplianceSettingsService applianceSettingsService, IKeyChainService keyChainService,
            IApplicationConfiguration applicationConfiguration, IAppStateInfoService appStateInfo, IEssentialsDeviceInfoService deviceInfo, IMvxMessenger messageBus, ILogger logger)
		{
			Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
			Guard.NotNull(applianceSettingsService, nameof(applianceSettingsService));
			Guard.NotNull(keyChainService, nameof(keyChainService));
			Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
			Guard.NotNull(appStateInfo, nameof(appStateInfo));
			Guard.NotNull(deviceInfo, nameof(deviceInfo));
			Guard.NotNull(messageBus, nameof(messageBus));
			Guard.NotNull(logger, nameof(logger));

			_deviceScannerService = deviceScannerService;
			_applianceSettingsService = applianceSettingsService;
			_keyChainService = keyChainService;
			_applicationConfiguration = applicationConfiguration;
			_appStateInfo = appStateInfo;
			_deviceInfo = deviceInfo;
			_loggger = logger;
			// Subscribing in the constructor means the service reacts to messages as soon as it is
			// built.
			_applianceInProximityMessageSubscription = messageBus.Subscribe<ApplianceInProximityMessage>(OnApplianceInProximityMessage);
			_significantDataChangeSubscription = messageBus.Subscribe<SignificantDataChangeMessage>(OnSignificantDataChangeMessage);
        }

		public void Dispose()
		{
			_applianceInProximityMessageSubscription?.Dispose();
			_applianceInProximityMessageSubscription = null;
			_significantDataChangeSubscription?.Dispose();
			_significantDataChangeSubscription = null;
        }

		private void OnApplianceInProximityMessage(ApplianceInProximityMessage message)
		{
			// The handler returns void, so the task is passed to InterceptFailures rather than
			// awaited.
			SetDeviceTimeIfNeccessaryAsync(message.Appliance).InterceptFailures();
        }

		private void OnSignificantDataChangeMessage(SignificantDataChangeMessage message)
		{
			// Only appliance instances reset a count. Removing the entry gives the device a fresh
			// set of attempts.
			if (message.TriggeringInstance is IAppliance appliance)
			{
				lock (_failureCounts)
				{
					_failureCounts.Remove(appliance.DeviceId);
				}
            }
        }

		public async Task SetDeviceTimeIfNeccessaryAsync(IAppliance appliance)
		{
			if (!ShouldAttemptDeviceTimeCorrection(appliance))
			{
				return;
			}

			_loggger.LogInformation($"Auto-setting device time for appliance {appliance.DeviceId}");

			// The awaited handle holds the scanner's command lock, and the end of the using block
			// releases it on every return or throw, so the time write cannot interleave with other
			// commands taken under that lock.
			using (await _deviceScannerService.LockForCommand().ConfigureAwait(false))
			{
				try
				{
					await _applianceSettingsService.SetDeviceTime(appliance).ConfigureAwait(false);
					_loggger.LogInformation($"Successfully auto-set device time for appliance {appliance.DeviceId}");
					return;
                }
				catch (InvalidDeviceConnectionException e)
				{
                    _loggger.LogInformation($"Failed to auto-set device time for appliance {appliance.DeviceId}: {e.Message}");
					return;
                }
                catch (InvalidAuthenticationKeyException e)
                {
					NotifyFailure(appliance);
                    _loggger.LogInformation($"Failed to auto-set device time for appliance {appliance.DeviceId}: {e.Message}");
					return;
                }
                catch (ErrorException e)
                {
					NotifyFailure(appliance);
                    _loggger.LogInformation($"Failed to auto-set device time for appliance {appliance.DeviceId}: {e.Error.Message}");
					return;
                }
            }
        }

        private bool CanCorrectDeviceTime()
        {
            // On iOS a correction is allowed only while the app is in the foreground. On every
            // other platform this is always true.
            return _appStateInfo.IsRunningInForeground || _deviceInfo.Platform != Microsoft.Maui.Devices.DevicePlatform.iOS;
        }

		public bool ShouldAttemptDeviceTimeCorrection(IAppliance appliance)
		{
			IDevice connectedDevice = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);

            // No connected device, a device not requesting the time, the feature switched off in
            // configuration, or the platform check each rule the attempt out.
            if (connectedDevice.IsEmpty() || !connectedDevice.RequestsTime() || !_applicationConfiguration.CorrectDeviceTimeWhenRequested || !CanCorrectDeviceTime())
			{
				return false;
			}

			// Only admin-level keys may set the device time.
			if (_keyChainService.KeysForDevice(appliance).UserAccessLevel != UserAccessLevel.Admin)
			{
				return false;
			}

			if (!_applianceSettingsService.CanWriteSettingsFor(appliance))
				return false;

            lock (_failureCounts)
            {
                // A device with no entry is allowed. With a maximum of 3, a stored count of 2
                // allows another attempt and a count of 3 blocks it.
                if (_failureCounts.TryGetValue(appliance.DeviceId, out var failures) && failures >= _applicationConfiguration.MaxDeviceTimeCorrectionAttempts)
                {
                    return false;
                }
            }

            return true;
		}

		private void NotifyFailure(IAppliance appliance)
		{
			lock (_failureCounts)
			{
                // The first counted failure stores 0 and each later one adds 1. With a maximum of
                // 3, attempts therefore stop after the fourth counted failure.
                if (_failureCounts.ContainsKey(appliance.DeviceId))
                {
                    _failureCounts[appliance.DeviceId]++;
                }
                else
                {
                    _failureCounts[appliance.DeviceId] = 0;
                }
            }
        }
	}
}
