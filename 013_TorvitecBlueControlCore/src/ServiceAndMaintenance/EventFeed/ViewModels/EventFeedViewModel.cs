/*
 * Loads a device's event feed through a pipeline, keeps the unfiltered result and shows a
 * filtered, newest-first projection of it. OnContextInitialized builds the header filters view
 * model in a child container holding this context's ControlSpecifics and subscribes to its
 * FilterChanged. LoadContent runs the feed load jobs into a payload and stores the result, then
 * UpdateProjection applies the header's filter, diffs the projection into the bound collection and
 * classifies the load as full, partial or empty. The user can confirm partial content, which flips
 * the flags the view binds to; filter changes re-project without reloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.IoC;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Loading;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore.Collections.ObjectModel;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.Core;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Logging;
using IUserDialogs = Acr.UserDialogs.IUserDialogs;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels {
    public class EventFeedViewModel : ContentLoadingViewModel<IConnectionAwareContext>, IHeaderSupporting<EventFeedFiltersViewModel> {
        /// <summary>
        /// Bound collection behind Content; ApplyChanges diffs each new projection into it instead
        /// of replacing the instance.
        /// </summary>
        private readonly DiffingObservableCollection<EventBaseViewModel> _viewData = new DiffingObservableCollection<EventBaseViewModel>();
        private readonly IMvxIoCProvider _ioCProvider;
        private readonly IMvxLog _log;

        /// <summary>
        /// Kept across loads so that a retry after partial content adds to what was already loaded;
        /// replaced for any other load intent.
        /// </summary>
        private EventLoadPayload _loadPayload;
        /// <summary>
        /// Unfiltered result of the last finished load; null until then, which UpdateProjection
        /// reports as empty.
        /// </summary>
        private IReadOnlyList<EventBaseViewModel> _sourceData = null;
        private ICommand _confirmPartialContentCommand;
        /// <summary>
        /// Set only by ConfirmPartialContent and not reset in this class.
        /// </summary>
        private bool _partialContentConfirmed;
        private EventFeedFiltersViewModel _headerViewModel;
        private ControlSpecifics _specifics;

        public EventFeedViewModel(IMvxIoCProvider ioCProvider, IMvxLogProvider logProvider, IUserDialogs userDialogs) : base(logProvider, userDialogs) {
            Guard.NotNull(ioCProvider, nameof(ioCProvider));
            _ioCProvider = ioCProvider;
            _log = logProvider.GetLogFor(this);
            Title = Strings.ServiceAndMaintenanceEventfeedTitle;
        }

        public IReadOnlyList<EventBaseViewModel> Content => _viewData;

        public EventFeedFiltersViewModel HeaderViewModel {
            get => _headerViewModel;
            private set => SetProperty(ref _headerViewModel, value);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true on failure, or on partial content that
        /// the user has not confirmed yet.
        /// </summary>
        public bool IsLoadFailureOrUnconfirmedPartialContent => State.IsFailure || State.HasPartialContent && !_partialContentConfirmed;

        public bool HasLoadedAllOrPartialContentOrNone {
            get {
                var isEmpty = !State.IsLoading && State.IsEmpty;
                // Loaded content counts as done even during a reload, so the list stays visible
                // while it refreshes.
                var doneLoading = isEmpty || State.HasContentOrReloading;
                var confirmedPartialContent = State.HasPartialContent && _partialContentConfirmed;
                return doneLoading || confirmedPartialContent;
            }
        }

        public bool HasConfirmedPartialContent => State.HasPartialContent && _partialContentConfirmed;

        /// <summary>
        /// Requiring an earlier load keeps the empty state hidden before the first load completes.
        /// </summary>
        public bool IsEmpty => State.HasBeenLoadedBefore && _viewData.Count == 0;

        public ICommand ConfirmPartialContentCommand {
            get {
                return _confirmPartialContentCommand ?? (_confirmPartialContentCommand = new MvxCommand(ConfirmPartialContent));
            }
        }

        public string WarningPartialDataLoadedLabel => Strings.ServiceAndMaintenanceEventfeedIncomplete;

        public string RetryOrShowPartialLabel => Strings.ServiceAndMaintenanceLoadingRetryOrShowPartial;

        public string LoadingErrorLabel => Strings.ServiceAndMaintenanceLoadingErrorFailure;

        protected override void OnContextInitialized(IConnectionAwareContext context) {
            base.OnContextInitialized(context);

            // HasAllTypesLoaded reads _specifics to know which event types to expect, and
            // UpdateProjection and Dispose use HeaderViewModel, so this must run before any load
            // or filter change.
            _specifics = new ControlSpecifics(Context);

            // The child container gives the filters view model this context's ControlSpecifics as
            // a singleton without registering it in the shared container.
            var ioc = _ioCProvider.CreateChildContainer();
            ioc.RegisterSingleton(_specifics);

            HeaderViewModel = ioc.IoCConstruct<EventFeedFiltersViewModel>();
            HeaderViewModel.FilterChanged += OnFilterChanged;
        }
        
        protected override async Task<LoadResult> LoadContent(LoadIntent loadIntent, object parameter, CancellationToken pageDisappearingCancellationToken) {
            ThrowIfNoContext();

            // Example: a first load ends with partial content; a retry with intent
            // HadPartialContent reuses the payload, so types already loaded stay and HasForType
            // can succeed for them.
            if (_loadPayload == null || loadIntent != LoadIntent.HadPartialContent) _loadPayload = new EventLoadPayload();

            // A fresh child container per load lets the pipeline stages resolve this context's
            // current device.
            var ioc = _ioCProvider.CreateChildContainer(context => {
                context.RegisterSingleton<IAsyncDevice>(Context.Device);
            });

            var specifics = new ControlSpecifics(Context);

            var loading = new PipelineBuilder(ioc, _ioCProvider.Resolve<IStageConstructionService>());

            specifics.AddEventFeedLoadJobs(loading);

            // With Continue, a failing stage does not stop the others, so loaded types still show
            // and missing ones are found afterwards by HasAllTypesLoaded.
            var config = new PipelineConfiguration(PipelineFailureHandling.Continue);

            await loading.UseConfiguration(config).UseLogger(_log).ThrowOnCancel().Build().RunAsync(_loadPayload, pageDisappearingCancellationToken).ConfigureAwait(false);

            // Checked again after the pipeline so that a page that disappeared during the final
            // stage does not update the view.
            pageDisappearingCancellationToken.ThrowIfCancellationRequested();

            _sourceData = _loadPayload.GetResult();

            return UpdateProjection();
        }

        /// <summary>
        /// These flags are derived from State and _partialContentConfirmed and have no setters of
        /// their own, so they are raised here after every load.
        /// </summary>
        protected override void OnContentLoaded(LoadResult result) {
            RaisePropertyChanged(() => IsLoadFailureOrUnconfirmedPartialContent);
            RaisePropertyChanged(() => HasLoadedAllOrPartialContentOrNone);
            RaisePropertyChanged(() => HasConfirmedPartialContent);
            RaisePropertyChanged(() => IsEmpty);
        }

        protected override void Dispose(bool disposing) {
            // Unsubscribing stops the filters view model from calling back into this disposed
            // feed.
            HeaderViewModel.FilterChanged -= OnFilterChanged;

            base.Dispose(disposing);
        }

        protected override string FormatContentLoadFailureMessage(Exception ex) => Strings.ServiceAndMaintenanceLoadfailure;

        private LoadResult UpdateProjection() {
            if (_sourceData == null) return LoadResult.IsEmpty;

            // ToArray fixes one snapshot, so position adjustment and diffing work on the same
            // items.
            var projection = HeaderViewModel.Filter.Filter(_sourceData).OrderBy(e => e, EventBaseViewModel.ByTimestampDescendingComparer).ToArray();

            // Positions are set on the projected items before they are diffed into the bound
            // collection.
            _loadPayload.AdjustPositions(projection);
            _viewData.ApplyChanges(projection);

            // The dump of the feed is only built when debug logging is on, since it walks the
            // whole collection.
            if (_log.IsDebugEnabled()) {
                var sb = new StringBuilder().AppendLine("Current event feed:");
                foreach (var entry in _viewData) {
                    sb.AppendLine(entry.ToString());
                }
                _log.Debug(sb.ToString());
            }

            return CurrentLoadResult();
        }

        /// <summary>
        /// Missing types are checked first, so a feed with failed types and no events reports
        /// partial content rather than empty.
        /// </summary>
        private LoadResult CurrentLoadResult() {
            // There were some loading errors -> We don't have all types
            if (!HasAllTypesLoaded()) return LoadResult.HasPartialContent;

            // There is no content (Maybe a server error or just no events)
            if (_viewData.Count == 0) return LoadResult.IsEmpty;

            // We have all content
            return LoadResult.HasFullContent;
        }

        /// <summary>
        /// Raises the same four flags as OnContentLoaded, because each of them reads
        /// _partialContentConfirmed or depends on the state it gates.
        /// </summary>
        private void ConfirmPartialContent() {
            _partialContentConfirmed = true;
            RaisePropertyChanged(() => IsLoadFailureOrUnconfirmedPartialContent);
            RaisePropertyChanged(() => HasLoadedAllOrPartialContentOrNone);
            RaisePropertyChanged(() => HasConfirmedPartialContent);
            RaisePropertyChanged(() => IsEmpty);
        }

        /// <summary>
        /// Compares the event types ControlSpecifics expects with those the payload holds and logs
        /// any that are missing.
        /// </summary>
        private bool HasAllTypesLoaded() {
            var missingTypes = new List<EventType>();

            foreach (var eventType in _specifics.GetEventFeedTypes()) {
                if (!_loadPayload.HasForType(eventType)) missingTypes.Add(eventType);
            }

            if (missingTypes.Any()) {
                _log.Info($"{missingTypes.Count} event types are not loaded: {String.Join(", ", missingTypes)}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Re-projects the already loaded data without reloading. The returned LoadResult is
        /// discarded, so State does not change here and only IsEmpty is raised.
        /// </summary>
        private void OnFilterChanged(object sender, IFilter<EventBaseViewModel> e) {
            UpdateProjection();
            RaisePropertyChanged(() => IsEmpty);
        }
    }
}
