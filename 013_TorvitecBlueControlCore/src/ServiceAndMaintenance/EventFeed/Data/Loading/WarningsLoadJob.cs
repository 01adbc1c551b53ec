/*
 * Loads service errors from the device and turns each into a WarningEventViewModel. Every raw
 * error is translated by IWarningInformationMapper against the device's control, one at a time,
 * and the results are sorted newest first. AppendToPayload is overridden so each warning is filed
 * under its own EventType rather than under LoadedType. It also registers the Error and Message
 * types so both exist in the payload even when empty.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Mappings;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using MvvmCross.Navigation;
using SAL.BlueConnect.API.Devices;
using System.Linq;
using Torvitec.BlueControl.Core.Device.Api.Warnings;
using Torvitec.BlueControl.Core.Extensions.System;
using Torvitec.BlueControl.Core.Localization;
using MvvmCross;
using MvvmCross.IoC;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Loading
{
    public class WarningsLoadJob : EventFeedLoadJob<WarningInformation>
    {
        private readonly IMvxIoCProvider _ioCProvider;
        private readonly IMvxNavigationService _navigationService;
        private readonly IWarningInformationMapper _mapper;

        public WarningsLoadJob(IMvxNavigationService navigationService,
            IWarningInformationMapper mapper, IAsyncDevice device)
            : base(device)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(mapper, nameof(mapper));

            _navigationService = navigationService;
            _mapper = mapper;
        }

        protected override EventType LoadedType => EventType.Error;

        protected override async Task<IReadOnlyList<WarningInformation>> LoadFromDeviceAsync(
            CancellationToken cancellationToken = default)
        {
            // The control is read once before the loop, so every error is mapped against the same
            // control and the mapper can reuse its loaded table.
            var control = Device.GetControl();
            var loadedErrors = await Device.GetServiceErrorsAsync().ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            // Errors are awaited one by one, so the mapper, which keeps per-control cache state,
            // is never entered concurrently by this loop.
            var mappedErrors = new WarningInformation[loadedErrors.Count];

            for (int i = 0; i < loadedErrors.Count; i++)
            {
                mappedErrors[i] = await MapErrorAsync(control, loadedErrors[i]).ConfigureAwait(false);

                // Cancellation is checked after each mapping, so a long list stops part-way
                // instead of finishing.
                cancellationToken.ThrowIfCancellationRequested();
            }

            return mappedErrors.OrderByDescending(e => e.Timestamp).ToList();
        }

        protected override void AppendToPayload(IContentPayload<EventType, EventBaseViewModel> payload,
            IEnumerable<EventBaseViewModel> viewModels)
        {
            // Only WarningEventViewModel instances are appended, each under its own EventType, so
            // one job can fill more than one type.
            foreach (var warning in viewModels.OfType<WarningEventViewModel>())
            {
                payload.Append(warning.EventType, warning);
            }

            // AddType will include empty lists
            payload.AddType(EventType.Error);
            payload.AddType(EventType.Message);
        }

        protected override EventBaseViewModel MapToViewModel(WarningInformation model)
        {
            // Each view model receives the navigation service along with the mapped warning.
            return new WarningEventViewModel(_navigationService, model);
        }

        private Task<WarningInformation> MapErrorAsync(Control control, 
            IServiceErrorData errorData)
        {
            // The timestamp is converted with ToDateTimeOffsetSafe before the group codes are
            // handed to the mapper.
            var occurredAt = errorData.Timestamp.ToDateTimeOffsetSafe();

            return _mapper.MapAsync(control, errorData.MainGroup, errorData.SubGroup, occurredAt);
        }
    }
}
