/*
 * Copies known appliances and their keys between the live services and a DataRecord. Backup walks
 * each known device, exports that device's keys from the device explorer's key chain as one
 * string, and loads the matching key infos. This gives record.Keys one entry per appliance, in
 * appliance order. Restore imports every key export first, then every key info, then renumbers
 * positions if needed, and persists the appliances last.
 */
using Acr.UserDialogs;

using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Linq;

using SAL.BlueConnect.API.Keys;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Backup.Data
{
    public class KeyChainBackupDataAdapter : IBackupDataAdapter
    {
        private readonly IAppliancesService _appliancesService;
        private readonly IKeyStorageService _keyStorageService;

        /// <summary>
        /// Taken from the provider once, in the constructor; each backup and restore reads KeyChain
        /// from this same explorer.
        /// </summary>
        private readonly SAL.BlueConnect.API.Devices.IDeviceExplorer _deviceExplorer;


        public KeyChainBackupDataAdapter(
            IAppliancesService appliancesService,
            IKeyStorageService keyStorageService,
            IDeviceExplorerProvider deviceExplorerProvider)
        {
            Guard.NotNull(appliancesService, nameof(appliancesService));
            Guard.NotNull(keyStorageService, nameof(keyStorageService));
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));

            _appliancesService = appliancesService;
            _keyStorageService = keyStorageService;
            _deviceExplorer = deviceExplorerProvider.DeviceExplorer;
        }

        public async Task BackupInto(DataRecord record, IProgressDialog dialog)
        {
            var keyChain = _deviceExplorer.KeyChain;

            // Copies KnownDevices into a new list, so the loop below walks a snapshot rather than
            // the service's own collection across the awaits.
            var appliances = new List<IAppliance>(_appliancesService.KnownDevices);
            foreach (var appliance in appliances)
            {
                record.Appliances.Add(appliance);

                // Materialized once, so the same key set feeds both the export and the key info
                // lookup for this device.
                var keys = keyChain.KeysByDeviceID(appliance.DeviceId).ToArray();
                var exp = await keyChain.ExportKeysForDevice(appliance.DeviceId, appliance.Name.ToString(), keys)
                                        .ConfigureAwait(continueOnCapturedContext: false);
                record.Keys.Add(exp);

                // Appended with AddRange, so KeyInfos is a flat list across all appliances and is
                // not grouped per export entry.
                var infos = _keyStorageService.LoadInfosForKeys(appliance.DeviceId, keys);
                record.KeyInfos.AddRange(infos);
            }
        }
        /// <summary>
        /// Each step is awaited before the next starts, so no appliance is persisted before all
        /// keys and key infos have been stored.
        /// </summary>
        public async Task RestoreFrom(DataRecord record, IProgressDialog dialog)
        {
            var keyChain = _deviceExplorer.KeyChain;

            foreach (var exp in record.Keys)
            {
                await keyChain.ImportKeys(exp)
                              .ConfigureAwait(continueOnCapturedContext: false);
            }
            foreach (var info in record.KeyInfos)
            {
                await _keyStorageService.PersistKeyInfoAsync(info)
                                        .ConfigureAwait(continueOnCapturedContext: false);
            }

            // Runs before persisting, so the appliances are stored with any renumbered positions.
            SetDefaultPositionIfMissing(record);

            foreach (var appliance in record.Appliances)
            {
                await _appliancesService.PersistKnownDeviceAsync(appliance)
                                        .ConfigureAwait(continueOnCapturedContext: false);
            }
        }


        /// <summary>
        /// Keeps the positions only when every appliance has a distinct one. If any two share a
        /// position, all of them are renumbered 0, 1, 2… in list order. Example: positions 0, 2, 2
        /// form two groups against three appliances, so they become 0, 1, 2. Positions 5, 1 form
        /// two groups for two appliances and stay as they are. An empty list gives 0 groups for 0
        /// items and changes nothing.
        /// </summary>
        private void SetDefaultPositionIfMissing(DataRecord record)
        {
            var g = record.Appliances.GroupBy(a => a.Position).Count();
            if (g != record.Appliances.Count())
            {
                var n = 0;
                foreach (var a in record.Appliances)
                {
                    a.Position = n;
                    n++;
                }
            }
        }
    }
}
