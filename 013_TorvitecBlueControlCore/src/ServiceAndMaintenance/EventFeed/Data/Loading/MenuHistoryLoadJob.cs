/*
 * Builds menu-change history entries for the event feed. Raw history from the device is translated
 * by a MenuHistoryMapper bound to the given menu lifecycle into MenuHistoryInformation and sorted
 * newest first. Each entry then becomes a MenuHistoryEventViewModel with title, menu number,
 * timestamp, and old and new values wrapped in their own change view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Device.Api.Data;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Mappings;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Loading
{
    public class MenuHistoryLoadJob : EventFeedLoadJob<MenuHistoryInformation>
    {
        private readonly IMenuHistoryMapper _mapper;

        public MenuHistoryLoadJob(IMenuLifecycle lifecycle, IAsyncDevice device) 
            : base(device)
        {
            Guard.NotNull(lifecycle, nameof(lifecycle));

            // The mapper is created here from the lifecycle, not injected, which is why the
            // lifecycle is guarded although it is not stored.
            _mapper = new MenuHistoryMapper(lifecycle);
        }

        protected override EventType LoadedType => EventType.MenuHistory;

        protected override async Task<IReadOnlyList<MenuHistoryInformation>> LoadFromDeviceAsync(
            CancellationToken cancellationToken = default)
        {
            var historyData = await Device.GetMenuHistoryAsync().ConfigureAwait(false);
            // Checked right after the fetch so a cancelled load skips the mapping and sorting
            // work.
            cancellationToken.ThrowIfCancellationRequested();

            return historyData
                .Select(_mapper.Map)
                .OrderByDescending(c => c.Timestamp)
                .ToList();
        }

        protected override EventBaseViewModel MapToViewModel(MenuHistoryInformation model)
        {
            var title = model.Title;
            var old = new MenuHistoryChangeViewModel(model.OldValue);
            var newChange = new MenuHistoryChangeViewModel(model.NewValue);
            var menuNumber = model.MenuNumber;
            // Used as the mapper produced it, without the ToDateTimeOffsetSafe conversion the
            // other jobs apply.
            var timestamp = model.Timestamp;

            return new MenuHistoryEventViewModel(title, old, newChange, menuNumber, timestamp);
        }
    }
}
