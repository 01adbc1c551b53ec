/*
 * Drives the service and maintenance overview page for a connected control. A load runs a
 * three-stage pipeline against a fresh payload carrying the service role, a device-dependent title
 * and the reset command, then diffs the result into the bound collection. Commands open the
 * control information list, show the DOP number, share a control report, and reset the maintenance
 * interval after confirmation. A failed reset can be retried at the user's choice, and a
 * successful reset reloads the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Commands;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.IoC;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ManualControl;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Menus.Stateful;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Loading;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading;
using Torvitec.BlueControl.Core.Sharing.ControlReport;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore.Collections.ObjectModel;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class MaintenanceOverviewViewModel
        : ContentLoadingViewModel<IConnectionAwareContext>
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxIoCProvider _ioCProvider;
        private readonly IMvxLog _log;
        private IReadOnlyList<BaseItemViewModel> _sourceData;
        private IMvxAsyncCommand _resetMaintenanceIntervalCommand;
        private IMvxAsyncCommand _showControlInformationCommand;

        private readonly DiffingObservableCollection<BaseItemViewModel> _viewData =
            new DiffingObservableCollection<BaseItemViewModel>();

        public MaintenanceOverviewViewModel(
            IAuthorizationService authorizationService,
            IMvxLogProvider logProvider,
            IMvxIoCProvider ioCProvider,
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs)
            : base(logProvider, userDialogs)
        {
            Guard.NotNull(authorizationService, nameof(authorizationService));
            Guard.NotNull(ioCProvider, nameof(ioCProvider));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _log = logProvider.GetLogFor(this);
            _ioCProvider = ioCProvider;
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _authorizationService = authorizationService;

            Title = Strings.ServiceAndMaintenanceOverviewTitle;
        }

        public IMvxAsyncCommand ResetMaintenanceIntervalCommand
        {
            get
            {
                // Created on first read, and this same instance is handed to every load payload.
                return _resetMaintenanceIntervalCommand ?? (_resetMaintenanceIntervalCommand =
                    new MvxAsyncCommand(OnResetMaintenanceInterval));
            }
        }

        /// <summary>
        /// The authorization service is asked on every read. A load captures the value once when it
        /// builds its payload, so a role change shows only after the next load.
        /// </summary>
        public bool IsService => _authorizationService.CurrentContext.IsGranted(Role.Service);

        public IMvxAsyncCommand ShowDopNumberCommand { get; private set; }

        public IMvxAsyncCommand ShareControlReportCommand { get; private set; }

        public IMvxAsyncCommand ShowControlInformationCommand
        {
            get
            {
                return _showControlInformationCommand ?? (_showControlInformationCommand =
                    new MvxAsyncCommand(OnShowControlInformation));
            }
        }

        public override void Prepare(IConnectionAwareContext parameter)
        {
            // Both commands are built from the Context after base.Prepare has handled the
            // parameter. Until Prepare runs, both properties stay null.
            base.Prepare(parameter);

            ShowDopNumberCommand = CommandFactory.Default.Create<ShowDOPNumberAsyncCommand>(new { Context });
            ShareControlReportCommand = CommandFactory.Default.Create<ShareControlReportCommand>(new { Context });
        }
        
        public IReadOnlyList<BaseItemViewModel> Content => _viewData;

        protected override async Task<LoadResult> LoadContent(
            LoadIntent loadIntent, object parameter, CancellationToken pageDisappearingCancellationToken)
        {
            ThrowIfNoContext();

            // The child container makes this context's device and lifecycle available to the
            // stages of this load only.
            var childContainer = _ioCProvider.CreateChildContainer(
                container =>
                {
                    container.RegisterSingleton(Context.Device);
                    container.RegisterSingleton(Context.Lifecycle);
                });

            var controlSpecifics = new ControlSpecifics(Context);

            // A new payload is created for each load, so no payload instance state carries over
            // between runs.
            var loadPayload = new OverviewPayload(
                IsService,
                controlSpecifics.GetControlOverviewTitle(),
                ResetMaintenanceIntervalCommand);

            // The stages are control information with the device-specific section builder,
            // warnings given the navigation service, and then menu history. Any exception leaving
            // RunAsync ends the load before the rows are touched.
            var builder = new PipelineBuilder(childContainer, childContainer.Resolve<IStageConstructionService>())
                .Add<ControlInformationLoadJob>(controlSpecifics.CreateControlInformationSectionBuilder())
                .Add<WarningsLoadJob>(_navigationService)
                .Add<MenuHistoryLoadJob>()
                .UseConfiguration(
                    new PipelineConfiguration(PipelineFailureHandling.Continue))
                .UseLogger(_log)
                .ThrowOnFailure()
                .ThrowOnCancel();
            
            await builder.Build()
                .RunAsync(loadPayload, pageDisappearingCancellationToken)
                .ConfigureAwait(false);
            
            // Checked again after the run so that a page which disappeared while the last stage
            // was finishing does not get its rows replaced.
            pageDisappearingCancellationToken.ThrowIfCancellationRequested();

            _sourceData = loadPayload.GetResult();

            return UpdateProjection();
        }

        private async Task OnResetMaintenanceInterval()
        {
            string title = Strings.ServiceAndMaintenanceOverviewResetMaintenanceIntervalTitle;

            // Reset and Cancel are the button labels; anything other than confirmation leaves the
            // interval as it is.
            bool confirmation = await _userDialogs.ConfirmAsync(
               Strings.ServiceAndMaintenanceOverviewResetMaintenanceIntervalCaption,
               title,
                Strings.CommonReset, Strings.CommonCancel).ConfigureAwait(false);

            if (!confirmation)
            {
                return;
            }

            await TriggerReset().ConfigureAwait(false);
        }

        private Task OnShowControlInformation()
        {
            // Opens the control information list for the same context, with no presentation
            // bundle.
            return _navigationService
                .Navigate<ControlInformationListViewModel, IConnectionAwareContext>(
                    Context,
                    default(IMvxBundle));
        }

        /*
         * Retry loop for the maintenance reset function.
         */
        private async Task TriggerReset()
        {
            // Only FunctionalListMenu instances among the menus kept by the reset filter count,
            // and the last of them is used. If none is found, the reset stops with only a log
            // entry and no message to the user.
            var menu = new ResetControlMenuFilter().Filter(Context.Lifecycle.MenuConcept.Menus)
                .OfType<FunctionalListMenu>().LastOrDefault();
            if (menu == null)
            {
                _log.Error("Unable to find a reset control menu");
                return;
            }

            // The menu is wrapped in a state prepared for resetting the maintenance interval, and
            // the command reports the outcome as a bool.
            var statefulMenu = StatefulFunctionalListMenu.ForResettingMaintenanceInterval(menu);

            var command = CommandFactory.Default.Create<ExecuteFunctionalMenuCommand>(new { Context });
            var result = await command.ExecuteForResultAsync<object, bool>(statefulMenu).ConfigureAwait(false);

            if (result)
            {
                _userDialogs.Toast(Strings.ServiceAndMaintenanceOverviewResetMaintenanceIntervalSuccess);
            }
            else
            {
                // On failure the user is asked whether to retry. A retry calls this method again,
                // so each attempt finds the menu anew, with no limit while the user keeps
                // retrying.
                bool shouldRetry = await _userDialogs.ConfirmAsync(
                    Strings.ServiceAndMaintenanceOverviewResetMaintenanceIntervalFailureMessage,
                    Strings.ServiceAndMaintenanceOverviewResetMaintenanceIntervalFailureTitle,
                    okText: Strings.CommonRetry).ConfigureAwait(false);

                if (shouldRetry)
                {
                    await TriggerReset().ConfigureAwait(false);
                }

                // Returning here skips the reload in this call. If a nested retry succeeded, that
                // call has already shown the toast and started the reload.
                return;
            }

            // Reached only after a successful reset, so the overview reloads its content.
            Torvitec.Core.Input.Commands.Dispatch(LoadContentCommand);
        }

        protected override string FormatContentLoadFailureMessage(Exception ex)
        {
            return Strings.ServiceAndMaintenanceLoadfailure;
        }

        private LoadResult UpdateProjection()
        {
            // A null result reports empty without touching the rows. An empty list after diffing
            // also reports empty.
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
