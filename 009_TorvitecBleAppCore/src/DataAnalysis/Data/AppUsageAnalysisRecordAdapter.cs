/*
 * Fills a DataAnalysisRecord's AppUsage with one ApplianceInfo per known appliance, each holding
 * randomly generated execution counts per channel. SaveDataIntoRecordAsync loads the known devices
 * from the appliances service only when its list is empty, and takes a snapshot of that list. It
 * then awaits AddDummyDataToAppUsageAppliance for each appliance in turn, so entries are appended
 * in the service's order. How many channels an entry lists depends on the type of the appliance's
 * user configuration.
 */
using Torvitec.App.Core.Interfaces;
using SAL.BlueConnect.API.Devices;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using Device = SAL.BlueConnect.API.Devices.Device;

namespace Torvitec.BleApp.Core.DataAnalysis.Data
{
    /// <summary>
    /// Adapts useful analysis data of the app usage inside an app into the specific <see cref="DataAnalysisRecord"/>.
    /// </summary>
    public class AppUsageAnalysisRecordAdapter : IDataAnalysisRecordAdapter
    {
        /// <summary>
        /// Exclusive upper bound for random.Next, so each generated count lies between 0 and 999.
        /// </summary>
        private const int MaxRandomValue = 1000;

        private readonly IAppliancesService _appliancesService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppUsageAnalysisRecordAdapter"/> class.
        /// </summary>
        /// <param name="appliancesService">The appliances service.</param>
        public AppUsageAnalysisRecordAdapter(IAppliancesService appliancesService)
        {
            Guard.NotNull(appliancesService, nameof(appliancesService));

            _appliancesService = appliancesService;
        }

        /// <summary>
        /// Creates the record related to the class implementation.
        /// </summary>
        /// <returns>
        /// Returns a created <see cref="DataAnalysisRecord"/> after having set up all data of interest.
        /// </returns>
        public async Task SaveDataIntoRecordAsync(DataAnalysisRecord record, IProgressDialog? dialog)
        {
            // Fetches only when no devices are known yet; a non-empty list is used as it is,
            // without refreshing.
            if (_appliancesService.KnownDevices.Count == 0)
            {
                await _appliancesService.FetchKnownDevicesAsync()
                    .ConfigureAwait(false);
            }

            // Copies the known devices into a new list, so the loop does not enumerate the
            // service's own collection across the awaits.
            var devices = new List<IAppliance>(_appliancesService.KnownDevices);

            foreach (var device in devices)
            {
                await AddDummyDataToAppUsageAppliance(record.AppUsage, device)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds the channel list by configuration type. A HetsbtApplianceUserConfiguration gets
        /// CHANNEL_1 and CHANNEL_2 only, and a RollMatic2ApplianceUserConfiguration gets CHANNEL_1
        /// to CHANNEL_6. Any other configuration, including null, gets CHANNEL_1 to CHANNEL_5.
        /// </summary>
        private async Task AddDummyDataToAppUsageAppliance(AppUsage appUsage, IAppliance appliance)
        {
            var random = new System.Random();

            await Task.Run(() =>
                     {
                         var executionCounts = new List<ExecutionCounts>();
                         executionCounts.Add(new ExecutionCounts(DeviceAction.CHANNEL_1, random.Next(MaxRandomValue)));
                         executionCounts.Add(new ExecutionCounts(DeviceAction.CHANNEL_2, random.Next(MaxRandomValue)));

                         if (appliance.UserConfiguration is not HetsbtApplianceUserConfiguration)
                         {
                             executionCounts.Add(new ExecutionCounts(DeviceAction.CHANNEL_3, random.Next(MaxRandomValue)));
                             executionCounts.Add(new ExecutionCounts(DeviceAction.CHANNEL_4, random.Next(MaxRandomValue)));
                             executionCounts.Add(new ExecutionCounts(DeviceAction.CHANNEL_5, random.Next(MaxRandomValue)));

                             if (appliance.UserConfiguration is RollMatic2ApplianceUserConfiguration)
                             {
                                 executionCounts.Add(new ExecutionCounts(DeviceAction.CHANNEL_6, random.Next(MaxRandomValue)));
                             }
                         }

                         var applianceInfo = new ApplianceInfo()
                         {
                             Appliance = appliance,
                             ExecutionCounts = executionCounts
                         };
                         // Appends to the list that AppUsage.ApplianceInformation returns, so the
                         // entry becomes part of the record passed to SaveDataIntoRecordAsync.
                         appUsage.ApplianceInformation.Add(applianceInfo);
                     })
                     .ConfigureAwait(false);
        }
    }
}
