/*
 * Reads the latest maintenance records from the device and maps each to a
 * MaintenanceEventViewModel holding its door-cycle count and timestamp, under
 * EventType.Maintenance.
 */
using System.Collections.Generic;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Extensions.System;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Loading
{
    public class MaintenancesLoadJob : EventFeedLoadJob<IServiceMaintenanceData>
    {
        public MaintenancesLoadJob(IAsyncDevice device) 
            : base(device)
        {
        }

        protected override EventType LoadedType => EventType.Maintenance;

        protected override Task<IReadOnlyList<IServiceMaintenanceData>> LoadFromDeviceAsync(
            CancellationToken cancellationToken = default)
        {
            // The token is not forwarded, so cancellation is seen only by the base LoadAsync once
            // this call has returned.
            return Device.GetLatestMaintenanceTimesAsync();
        }

        protected override EventBaseViewModel MapToViewModel(IServiceMaintenanceData model)
        {
            var cycles = model.DoorCycles;
            // The raw timestamp goes through ToDateTimeOffsetSafe, as in the other device-backed
            // jobs.
            var timestamp = model.Timestamp.ToDateTimeOffsetSafe();

            return new MaintenanceEventViewModel(cycles, timestamp);
        }
    }
}
