/*
 * Reads and writes property settings and gets or sets the clock of the connected device behind an
 * appliance. Each operation looks up the connected device by the appliance's device id and
 * requires it to be present and granted the needed action. It then requires the most permitted key
 * in the keychain to be a currently valid root key before calling the device. CanWriteSettingsFor
 * runs the same checks for writing but returns false instead of throwing. Settings map a byte to a
 * sorted set of shorts and are logged only at debug level.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.BlueConnect.Api.Devices;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Extensions.Library;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Keys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Services
{
    public class ApplianceSettingsService : IApplianceSettingsService
    {
        /// <summary>
        /// Taken once from the provider in the constructor; its keychain is queried again on every
        /// call.
        /// </summary>
        private readonly IDeviceExplorer _deviceExplorer;
        private readonly IDeviceScannerService _deviceScannerService;
        private readonly ILogger _logger;

        public ApplianceSettingsService(
            IDeviceExplorerProvider deviceExplorerProvider,
            IDeviceScannerService deviceScannerService,
            ILogger logger)
        {
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            Guard.NotNull(logger, nameof(logger));

            _deviceExplorer = deviceExplorerProvider.DeviceExplorer;
            _deviceScannerService = deviceScannerService;
            _logger = logger;
        }

        /// <summary>
        /// Reads the specified setting properties from the given device
        /// </summary>
        public async Task<SortedDictionary<byte, SortedSet<short>>> ReadSettings(
            IAppliance appliance,
            PropertyBundle selectedProperties = null)
        {
            // Because this method is async, exceptions from these checks arrive through the
            // returned task rather than being thrown at the call.
            var device = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);
            device.EnsureNotEmpty();
            device.EnsureGrantedAction(DeviceAction.GET_PROPERTIES);

            EnsureHasRootKey(appliance.DeviceId);

            // ConfigureAwait(false) lets the logging and return run without the captured
            // synchronization context.
            var returnValue = await device.LoadPropertiesAsync(selectedProperties).ConfigureAwait(false);
            LogSettings(returnValue, "reading");

            return returnValue;
        }

        /// <summary>
        /// writes the given settings to the given device
        /// </summary>
        public Task WriteSettings(
            IAppliance appliance,
            SortedDictionary<byte, SortedSet<short>> settings)
        {
            // This method is not async, so failed checks throw straight from the call, while
            // device errors come through the returned task. SetDeviceTime and GetDeviceTime behave
            // the same way.
            var device = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);
            device.EnsureNotEmpty();
            device.EnsureGrantedAction(DeviceAction.SET_PROPERTIES);

            // Only writing passes the verified root key on to the device call. The other
            // operations run the check just for its exceptions.
            var correctKey = EnsureHasRootKey(appliance.DeviceId);
            LogSettings(settings, "writing");
            
            return device.SetPropertiesForDeviceAsync(correctKey, settings);
        }

        public Task SetDeviceTime(
            IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));

            var device = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);
            device.EnsureNotEmpty();
            device.EnsureGrantedAction(DeviceAction.SET_CLOCK);

            EnsureHasRootKey(appliance.DeviceId);

            return device.SetDeviceTimeAsync();
        }

        public Task<DateTime> GetDeviceTime(
            IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));

            var device = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);
            device.EnsureNotEmpty();
            device.EnsureGrantedAction(DeviceAction.GET_CLOCK);

            EnsureHasRootKey(appliance.DeviceId);

            return device.GetDeviceTimeAsync();
        }

        /// <summary>
        /// checks if the appliance is connected, authorized to write settings
        /// and has a root key as preferred key
        /// </summary>
        public bool CanWriteSettingsFor(
            IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));

            // Follows the same checks as WriteSettings plus EnsureHasRootKey, in the same order,
            // but answers false at the first failure.
            var device = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);
            if (device.IsEmpty()) return false;

            if (!device.GrantedActions().Contains(DeviceAction.SET_PROPERTIES)) return false;

            var rootKey = _deviceExplorer.KeyChain.MostPermittedKeyOfDevice(device.DeviceId);
            if (rootKey is null || rootKey.Type != KeyType.ROOT_KEY) return false;

            return rootKey.IsValidNow();
        }

        /// <summary>
        /// Three separate failures each throw InvalidAuthenticationKeyException: no key at all, a
        /// most permitted key that is not a root key, or a root key that is not valid now.
        /// </summary>
        private AuthenticationKey EnsureHasRootKey(Guid deviceId)
        {
            var key = _deviceExplorer.KeyChain.MostPermittedKeyOfDevice(deviceId);

            if (key is null)
            {
                throw new InvalidAuthenticationKeyException(
                    $"The user has no key to access device {deviceId}. Expected to have a root key to access device properties");
            }

            if (key.Type != KeyType.ROOT_KEY)
            {
                throw new InvalidAuthenticationKeyException(
                    $"The most permitted key of device {deviceId} is no {KeyType.ROOT_KEY} - which is expected to access device properties");
            }

            if (!key.IsValidNow())
            {
                throw new InvalidAuthenticationKeyException(
                    $"The most permitted key of device {deviceId} is not valid - which is expected to access device properties");
            }

            return key;
        }

        private void LogSettings(SortedDictionary<byte, SortedSet<short>> settings, string action)
        {
            // Skips building the message when debug logging is off.
            if (!_logger.IsEnabled(LogLevel.Debug)) return;

            var loggerMessage = new StringBuilder(action)
                .AppendLine(" settings:");

            foreach (var setting in settings)
            {
                // Only the first, and therefore smallest, value of each sorted set is logged, so
                // key 3 with {5, 9} logs " 3: 5". An empty set makes First() throw
                // InvalidOperationException.
                loggerMessage.AppendFormat(" {0}: {1}", setting.Key, setting.Value.First());
                loggerMessage.AppendLine();
            }

            _logger.LogDebug(loggerMessage.ToString());
        }
    }
}
