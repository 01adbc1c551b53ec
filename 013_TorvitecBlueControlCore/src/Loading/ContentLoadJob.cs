/*
 * Works as a pipeline stage that loads view models for one content type, named by the enum value
 * LoadedType, and appends them to a shared payload. ExecuteAsync skips loading when an earlier
 * stage already recorded that type in the payload. It reports success in every non-throwing case.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Pipelining.Stages;
using Torvitec.Core;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Loading
{
    public abstract class ContentLoadJob<TPayload, TViewModel> : Stage<IContentPayload<TPayload, TViewModel>>
        where TPayload : System.Enum
        where TViewModel : BaseItemViewModel
    {
        protected IAsyncDevice Device { get; }

        public override bool NeedsExecute => true;

        /// <summary>
        /// Created once per job; after TryCancelAsync the token stays cancelled, so every later
        /// ExecuteAsync passes a cancelled token to LoadAsync.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        protected abstract TPayload LoadedType { get; }

        public override async Task<bool> ExecuteAsync(IContentPayload<TPayload, TViewModel> payload)
        {
            if (payload.HasForType(LoadedType))
            {
                return true;
            }

            // Because of ConfigureAwait(false), the payload may be appended on a thread-pool
            // thread.
            var newViewModels = await LoadAsync(_cancellationTokenSource.Token).ConfigureAwait(false);

            AppendToPayload(payload, newViewModels);

            return true;
        }

        protected virtual void AppendToPayload(IContentPayload<TPayload, TViewModel> payload, IEnumerable<TViewModel> viewModels)
        {
            // A null result records nothing, not even the type, so a later job for the same type
            // will still load; an empty list does mark the type.
            if (viewModels == null)
            {
                return;
            }

            payload.Append(LoadedType, viewModels);
        }

        public override Task<bool> TryCancelAsync()
        {
            _cancellationTokenSource.Cancel();
            return Task.FromResult(true);
        }

        protected ContentLoadJob(IAsyncDevice device)
        {
            Guard.NotNull(device, nameof(device));
            Device = device;
            _cancellationTokenSource = new CancellationTokenSource();
        }
        
        public abstract Task<IReadOnlyList<TViewModel>> LoadAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
