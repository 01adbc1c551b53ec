/*
 * Loads the control information list for a connected device and exposes it as a bindable
 * collection. Each time the view appears it dispatches the inherited load command. A load builds a
 * child IoC container holding the context's device and lifecycle, runs a two-stage pipeline that
 * fills a payload, then diffs the payload's result into the bound collection and reports whether
 * anything is shown. The context must be set before loading, because the load checks it first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.IoC;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore.Collections.ObjectModel;
using Torvitec.Core;
using MvvmCross.IoC;
using MvvmCross.Logging;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class ControlInformationListViewModel
        : ContentLoadingViewModel<IConnectionAwareContext>
    {
        private readonly IMvxIoCProvider _ioCProvider;
        private IReadOnlyList<BaseItemViewModel> _sourceData;

        private readonly DiffingObservableCollection<BaseItemViewModel> _viewData =
            new DiffingObservableCollection<BaseItemViewModel>();

        /// <summary>
        /// This one payload lives as long as the view model and is handed to every pipeline run, so
        /// what a reload yields depends on how the payload handles being filled again.
        /// </summary>
        private readonly ControlInformationPayload _loadPayload = new ControlInformationPayload();

        public ControlInformationListViewModel(
            IMvxIoCProvider ioCProvider,
            IMvxLogProvider logProvider,
            IUserDialogs userDialogs)
            : base(logProvider, userDialogs)
        {
            Guard.NotNull(ioCProvider, nameof(ioCProvider));

            _ioCProvider = ioCProvider;

            Title = Strings.ServiceAndMaintenanceOverviewControlInformationTitle;
        }
        
        public IReadOnlyList<BaseItemViewModel> Content => _viewData;

        public override void ViewAppearing()
        {
            // Because the load command is dispatched here, the content reloads every time the page
            // comes back into view, not only the first time.
            Torvitec.Core.Input.Commands.Dispatch(LoadContentCommand);
        }

        protected override async Task<LoadResult> LoadContent(CancellationToken pageDisappearingCancellationToken)
        {
            ThrowIfNoContext();

            // The device and lifecycle are registered in a child container so that stages built
            // through it can resolve them for this load only.
            var childContainer = _ioCProvider.CreateChildContainer(
                container =>
                {
                    container.RegisterSingleton(Context.Device);
                    container.RegisterSingleton(Context.Lifecycle);
                });

            var controlSpecifics = new ControlSpecifics(Context);

            var builder = new PipelineBuilder(childContainer, childContainer.Resolve<IStageConstructionService>())
                .Add<CommonInformationLoadJob>()
                .Add<StatisticsLoadJob>(controlSpecifics.CreateStatisticsSectionBuilder())
                .UseConfiguration(
                    new PipelineConfiguration(PipelineFailureHandling.Continue))
                .ThrowOnFailure()
                .ThrowOnCancel();

            await builder.Build()
                .RunAsync(_loadPayload, pageDisappearingCancellationToken)
                .ConfigureAwait(false);

            // The token is checked again after the run. Without this, a cancellation arriving just
            // as the pipeline finished would still let the rows of a page that has gone away be
            // updated.
            pageDisappearingCancellationToken.ThrowIfCancellationRequested();

            _sourceData = _loadPayload.GetResult();

            return UpdateProjection();
        }

        protected override string FormatContentLoadFailureMessage(Exception ex)
        {
            // Every load failure, whatever the exception, is shown with this one localized
            // message.
            return Strings.ServiceAndMaintenanceLoadfailure;
        }

        private LoadResult UpdateProjection()
        {
            // A null result reports empty and leaves the current rows untouched. Otherwise the
            // rows are diffed to the new list. For example, three old rows followed by an empty
            // result end with zero rows and IsEmpty.
            if (_sourceData == null)
            {
                return LoadResult.IsEmpty;
            }
            
            _viewData.ApplyChanges(_sourceData);

            if (_viewData.Count == 0)
            {
                return LoadResult.IsEmpty;
            }
            
            return LoadResult.HasFullContent;
        }
    }
}
