/*
 * Imports a key fetched through a share token: it creates the appliance, stores the key info and
 * then invalidates the token. A RootAccessKey is not kept as is. The device is checked and taught
 * with it, and the key returned by teaching takes its place. The root key is then removed from the
 * key chain and its shared information deleted. Any exception during the import deletes the
 * imported key for the appliance and is rethrown. Request.CancellationToken reaches only the
 * connection wait and the teaching call.
 */
using System;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions.System;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using System.Threading;
using SAL.BlueConnect.API.Keys;
using KeyInfo = Torvitec.BleApp.Core.Models.KeyInfo;

namespace Torvitec.BleApp.Core.Commands
{
    public class ImportFetchedKeyAsyncCommand : AsyncCommand<ImportFetchedKeyAsyncCommand.Request>
    {
        /// <summary>
        /// Up to 3 connection checks, with a 1000 ms pause after each check that finds no device.
        /// The wait before teaching is therefore at most about 3 seconds.
        /// </summary>
        private const int ConnectionCheckRetryAttempts = 3;
        private const int ConnectionCheckRetryTime = 1000; // 1 second
        private readonly IAppliancesService _appliancesService;
        private readonly IKeyChainService _keyChainService;
        private readonly IKeyStorageService _keyStorageService;
        private readonly IKeyExchangeService _keyExchangeService;
        private readonly IDeviceScannerService _deviceScannerService;

        public ImportFetchedKeyAsyncCommand(
            IAppliancesService appliancesService,
            IKeyChainService keyChainService,
            IKeyStorageService keyStorageService,
            IKeyExchangeService keyExchangeService,
            IDeviceScannerService deviceScannerService)
        {
            Guard.NotNull(appliancesService, nameof(appliancesService));
            Guard.NotNull(keyChainService, nameof(keyChainService));
            Guard.NotNull(keyStorageService, nameof(keyStorageService));
            Guard.NotNull(keyExchangeService, nameof(keyExchangeService));
            Guard.NotNull(deviceScannerService, nameof(deviceScannerService));
            _appliancesService = appliancesService;
            _keyChainService = keyChainService;
            _keyStorageService = keyStorageService;
            _keyExchangeService = keyExchangeService;
            _deviceScannerService = deviceScannerService;
        }

        protected override async Task ExecuteAsyncCore(Request parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));
            var importedKey = parameter.ImportedKey;

            try
            {
                var appliance = importedKey.Appliance;

                var key = importedKey.Key;
                RootAccessKey rootAccessKey = null;
                // For a root key, key becomes the key returned by teaching, so the key info built
                // below refers to that key and not the root key.
                if (key is RootAccessKey)
                {
                    rootAccessKey = (RootAccessKey)key;
                    key = await HandleRootAccessKey(appliance, rootAccessKey, parameter.CancellationToken).ConfigureAwait(false);
                }

                // The appliance is created from the imported appliance's properties plus the
                // caller's name. ExecuteAsync gets null because everything is passed as
                // properties.
                var command = CommandFactory.Default.Create<CreateApplianceAsyncCommand>();
                command.TransferPropertiesFrom(appliance);
                command.Name = parameter.ApplianceName;
                await command.ExecuteAsync(null).ConfigureAwait(false);

                IKeyInfo keyInfo = importedKey.KeyInfo;
                if (keyInfo == null)
                {
                    // Without stored key info, a new one is built from the key id combined with
                    // the device id, the key id, the device id and the chosen name. Existing info
                    // only gets the new name.
                    keyInfo = new KeyInfo(key.Id.Combine(appliance.DeviceId), key.Id, appliance.DeviceId, parameter.KeyName);
                }
                else
                {
                    keyInfo.Name = parameter.KeyName;
                }
                await _keyStorageService.PersistKeyInfoAsync(keyInfo).ConfigureAwait(false);

                // Runs only after the appliance and key info are stored. If an earlier step fails,
                // the catch block deletes the root key instead, since it is importedKey.Key.
                if (rootAccessKey != null)
                {
                    _keyChainService.DeleteKey(appliance, rootAccessKey);
                    _keyStorageService.DeleteSharedKeyInformationForKey(appliance.DeviceId, rootAccessKey);
                }

                // The token is invalidated only after all earlier steps succeed; if any of them
                // throws, this call is not made.
                await _keyExchangeService.InvalidateShareTokenAsync(parameter.ShareToken).ConfigureAwait(false);
            }
            catch
            {
                // Deletes importedKey.Key, which for a root key import is the root key and not the
                // key returned by teaching.
                CleanupImportedKey(importedKey);
                throw;
            }
        }

        /// <summary>
        /// The loop ends in one of three ways: it finds a connected device that does not request
        /// time, it runs out of attempts, or it throws because the device requests time. Example:
        /// no device is found on all 3 checks, so three 1 s pauses pass and teaching is still
        /// attempted. A null result from teaching becomes InvalidDeviceConnectionException.
        /// </summary>
        private async Task<AuthenticationKey> HandleRootAccessKey(IAppliance appliance, RootAccessKey rootAccessKey, CancellationToken cancellationToken)
        {
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(rootAccessKey, nameof(rootAccessKey));

            for (int i = 0; i < ConnectionCheckRetryAttempts; ++i)
            {
                var device = _deviceScannerService.ConnectedDeviceById(appliance.DeviceId);
                if (device != null)
                {
                    if (!device.RequestsTime())
                    {
                        break;
                    }

                    throw new InvalidDeviceConnectionException("No time set. Can't import rootaccesskey.");
                }

                // If the token is cancelled during the pause, Task.Delay throws, and the exception
                // reaches the import's catch block, which deletes the key.
                await Task.Delay(ConnectionCheckRetryTime, cancellationToken).ConfigureAwait(true);
            }

            var teachedKey = await _appliancesService.TeachDeviceWithRootAccessKeyAsync(appliance, rootAccessKey, cancellationToken).ConfigureAwait(false);
            return teachedKey ?? throw new InvalidDeviceConnectionException("Unable to teach a device with the given root access key");
        }

        private void CleanupImportedKey(ImportedKey importedKey)
        {
            if (importedKey != null)
            {
                _keyChainService.DeleteKey(importedKey.Appliance, importedKey.Key);
            }
        }

        // ReSharper disable once ClassNeverInstantiated.Global
#pragma warning disable IDE1006 // Benennungsstile
        public class Request
#pragma warning restore IDE1006 // Benennungsstile
        {
            public ImportedKey ImportedKey { get; }
            public string ShareToken { get; }
            public KeyName KeyName { get; }
            public ApplianceName ApplianceName { get; }

            public CancellationToken CancellationToken { get; }

            public Request(ImportedKey importedKey, string shareToken, KeyName keyName, ApplianceName applianceName, CancellationToken cancellationToken = default)
            {
                // All reference members are required. A default CancellationToken is never
                // cancelled, so the wait and teaching then run to completion.
                Guard.NotNull(importedKey, nameof(importedKey));
                Guard.NotNull(shareToken, nameof(shareToken));
                Guard.NotNull(keyName, nameof(keyName));
                Guard.NotNull(applianceName, nameof(applianceName));
                ImportedKey = importedKey;
                ShareToken = shareToken;
                ApplianceName = applianceName;
                KeyName = keyName;
                CancellationToken = cancellationToken;
            }
        }
    }
}
