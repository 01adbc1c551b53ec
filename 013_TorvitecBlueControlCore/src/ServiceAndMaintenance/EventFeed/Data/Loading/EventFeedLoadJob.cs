/*
 * Base for event-feed jobs: subclasses supply a device fetch and a per-item mapping, and LoadAsync
 * runs them in order, fetching, checking cancellation, then mapping every item into a list of view
 * models.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.Loading;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Loading
{
    public abstract class EventFeedLoadJob<TOutput> : ContentLoadJob<EventType, EventBaseViewModel>
    {
        protected abstract Task<IReadOnlyList<TOutput>>
            LoadFromDeviceAsync(CancellationToken cancellationToken = default);

        protected abstract EventBaseViewModel MapToViewModel(TOutput model);

        protected EventFeedLoadJob(IAsyncDevice device) 
            : base(device)
        {
        }

        public override async Task<IReadOnlyList<EventBaseViewModel>> LoadAsync(
            CancellationToken cancellationToken = default)
        {
            var loadedModels = await LoadFromDeviceAsync(cancellationToken).ConfigureAwait(false);
            // Checked only after the fetch completes, so a cancel request discards results rather
            // than stopping a device call that ignores the token.
            cancellationToken.ThrowIfCancellationRequested();

            // Device order is preserved, and ToList maps eagerly so every view model exists before
            // the method returns.
            return loadedModels.Select(MapToViewModel).ToList();
        }
    }
}
