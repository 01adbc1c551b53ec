/*
 * Loads daily-ride records from the device and turns each into a DailyRidesEventViewModel under
 * EventType.DailyRide, using the fetch-then-map pipeline of EventFeedLoadJob.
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
    public class DailyRidesLoadJob : EventFeedLoadJob<IDailyRides>
    {
        public DailyRidesLoadJob(IAsyncDevice device)
            : base(device)
        {
        }

        protected override EventType LoadedType => EventType.DailyRide;

        protected override Task<IReadOnlyList<IDailyRides>> LoadFromDeviceAsync(
            CancellationToken cancellationToken = default)
        {
            // The token is not forwarded to the device call, so cancellation is only observed by
            // the base LoadAsync after the call returns.
            return Device.GetDailyRidesAsync();
        }

        protected override EventBaseViewModel MapToViewModel(IDailyRides model)
        {
            var type = model.DriveDirection;
            // The drive direction becomes the event's type, and the raw timestamp goes through
            // ToDateTimeOffsetSafe before use.
            var timestamp = model.Timestamp.ToDateTimeOffsetSafe();

            return new DailyRidesEventViewModel(type, timestamp);
        }
    }
}
