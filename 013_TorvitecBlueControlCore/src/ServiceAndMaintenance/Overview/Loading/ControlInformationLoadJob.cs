/*
 * Gathers raw maintenance data from the device and hands it to the injected section builder, which
 * turns it into the overview rows. LoadFromDeviceAsync first awaits the last maintenance time and
 * then the service data list. It indexes that list by service type and reads four door cycle
 * counters and the initial start-up timestamp from it. The MOT_OIL menu value is loaded only for
 * door controls whose menu lookup knows that menu number; in every other case it stays default.
 * Everything is bundled with the device identifier into one ControlOverviewInformation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Device.Api.Data;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Extensions.System;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.ViewModels;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading
{
    /// <summary>
    /// Builds the control information overview from maintenance time, door cycle counters, optional
    /// oil data and initial commissioning date.
    /// </summary>
    public class ControlInformationLoadJob : ContentLoadJob<OverviewType, BaseItemViewModel>
    {
        private readonly IMenuLifecycle _lifecycle;
        private readonly IControlInformationSectionBuilder _builder;

        public ControlInformationLoadJob(IAsyncDevice device, IMenuLifecycle lifecycle, IControlInformationSectionBuilder builder)
            : base(device)
        {
            // Null dependencies are rejected here, so LoadAsync can use both fields without
            // checking them.
            Guard.NotNull(lifecycle, nameof(lifecycle));
            Guard.NotNull(builder, nameof(builder));
            _lifecycle = lifecycle;
            _builder = builder;
        }

        /// <inheritdoc />
        protected override OverviewType LoadedType => OverviewType.ControlInformation;

        /// <inheritdoc />
        public override async Task<IReadOnlyList<BaseItemViewModel>> LoadAsync(CancellationToken cancellationToken = default)
        {
            ControlOverviewInformation information = await LoadFromDeviceAsync().ConfigureAwait(false);
            return _builder.Build(Device, information);
        }

        private async Task<ControlOverviewInformation> LoadFromDeviceAsync()
        {
            // Get last date of maintenance
            DateTime? lastMaintenanceTimestamp = await Device.GetLastMaintenanceTimeAsync().ConfigureAwait(false);

            // Retrieve door cycle data
            var loadedData = await Device.GetServiceDataAsync().ConfigureAwait(false);
            // ToDictionary throws if two entries share a ServiceType. Each indexer below throws
            // KeyNotFoundException if its type is missing, so the device must report all five
            // types that are read.
            var data = loadedData.ToDictionary(sd => sd.ServiceType, sd => sd);
            var deviceIdentifier = Device.GetDeviceIdentifier();
            // Each DoorOperatingCyclesInformation pairs the lifetime counter with the counter
            // since the last maintenance, in that order.
            var incompleteDoorCycles = new DoorOperatingCyclesInformation(data[ServiceType.INCOMPLETE_DOOR_CYCLES].Value, data[ServiceType.INCOMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE].Value);
            var completeDoorCycles = new DoorOperatingCyclesInformation(data[ServiceType.COMPLETE_DOOR_CYCLES].Value, data[ServiceType.COMPLETE_DOOR_CYCLES_SINCE_MAINTENANCE].Value);
            // When no maintenance time is returned, the null timestamp gives a null date instead
            // of throwing.
            var lastMaintenanceDate = lastMaintenanceTimestamp?.GetDate();

            // Optional: Add menu 19 / MOT_OIL
            MenuValue motOil = default;
            // The lookup runs for every device, before the door-control check below decides
            // whether its index is used.
            bool hasMotOil = _lifecycle.IdentifierLookup.TryGetIndexForNumber(MenuNumber.MOT_OIL, out MenuIndex indexOil);
            if (Device.GetDeviceIdentifier().IsDoorControl && hasMotOil)
            {
                // Only the single oil property is requested, by its byte index. The returned
                // collection is then read back with the same byte key.
                var properties = await Device.LoadPropertiesAsync(new[] { (byte) indexOil }).ConfigureAwait(false);
                motOil = MenuValueExtensions.FromDeviceProperty((byte) indexOil, properties[(byte) indexOil]);
            }

            // This entry is read through its Timestamp, unlike the cycle counters, which are read
            // through Value.
            DateOnly initialCommissioningDate = data[ServiceType.INITIAL_START_UP_TIMESTAMP].Timestamp.GetDate();
            return new ControlOverviewInformation(incompleteDoorCycles, completeDoorCycles, lastMaintenanceDate, motOil, initialCommissioningDate, deviceIdentifier);
        }
    }
}
