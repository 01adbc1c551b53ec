/*
 * Drives initial commissioning of a connected device. The user moves through setup-wizard menus,
 * then an overview, then manual-input menus. Applying runs a staged pipeline that transmits
 * settings, follows a manual procedure, applies an optional template and a DoP number, and then
 * moves on to service and maintenance. The private _state field ties the two sides together:
 * navigation methods advance it, and the pipeline's success and failure callbacks move it to
 * finished learning trips or back to the overview. NavigateNext cancels through the pipeline
 * stored by OnApplyAsync, and the filter last passed to NavigateToFirstWithFilter decides which
 * menus the wizard steps through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.IoC;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.ManualControl.Stages;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Menus.Timing.Initialization;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.BlueControl.Core.Pipelining.Stages;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Stages;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BlueControl.Core.Commissioning
{
    public class InitialCommissioningContext : BaseDeviceConnectionContext
    {
        private readonly IMvxIoCProvider _ioCProvider;

        /// <summary>
        /// NavigateToOverview and transmission or manual-control failures set this to Overview.
        /// Applying from the overview sets it to FinishingLearningTrips, and a successful manual
        /// procedure sets it to FinishedLearningTrips.
        /// </summary>
        private InitialCommissioningState _state;
        /// <summary>
        /// Assigned on every OnApplyAsync call, so a cancel request from a manual-control menu
        /// reaches the pipeline built by the latest apply.
        /// </summary>
        private IPipeline _pipeline;
        /// <summary>
        /// Remembers the filter from the last NavigateToFirstWithFilter call, so wizard navigation
        /// keeps stepping through the same subset of menus.
        /// </summary>
        private IFilter<MenuBaseViewModel> _navigatableMenusFilter;

        public InitialCommissioningContext(
            IMvxIoCProvider iocProvider,
            IMvxNavigationService navigationService,
            IDeviceConnection connection,
            IMenuLifecycle lifecycle,
            IEnumerable<MenuBaseViewModel> menusEnumerable,
            IMvxLogProvider logProvider,
            Template template = null,
            DopNumber dopNumber = null)
                : base(navigationService, connection, lifecycle, menusEnumerable, logProvider, iocProvider)
        {
            _ioCProvider = iocProvider;
            Template = template;
            // Falls back to DopNumber.Empty so the DopNumberStage receives a value even when no
            // DoP number is given.
            DopNumber = dopNumber ?? DopNumber.Empty;
        }

        public override Task LoadAsync()
        {
            // Nothing to load here; the menus arrive through the base constructor.
            return Task.CompletedTask;
        }

        protected override async Task<ApplyResult> OnApplyAsync()
        {
            // A child container leaves the parent untouched, while stages resolved from it see
            // this context's lifecycle and device as singletons.
            IMvxIoCProvider iocProvider = _ioCProvider.CreateChildContainer(childIoc =>
            {
                childIoc.RegisterSingleton<IMenuLifecycle>(Lifecycle);
                childIoc.RegisterSingleton<IAsyncDevice>(Device);
            });

            // Created before the pipeline is built so the rollback handler can capture it and
            // later restore its RestorePoint.
            var payload = new DevicePayload(ServiceMode.INITIAL_START_UP);

            // Stages run in the order added. The success and failure handlers only change _state,
            // except the one registered against the IStage base type, which restores the payload's
            // restore point.
            _pipeline = new PipelineBuilder(iocProvider, iocProvider.Resolve<IStageConstructionService>())
                        .UseLogger(LogProvider.GetLogFor<IPipeline>())
                        .Add<EvaluateLifecycleStage>(this)
                        .Add<TransmissionStage>()
                        .Add<FollowingProcedureStage>(this)
                        .Add<ApplyRemainingTemplateStage>(this, Template)
                        .Add<EvaluateLifecycleStage>(this) // Evaluate a second time to ensure the template could not transform to a not supported type
                        .Add<TransmissionStage>()
                        .Add<DopNumberStage>(DopNumber) // Must be done after the template so that it can not be overridden; Context may have no template
                        .Add<DelayStage>()
                        .Add<ProceedToServiceAndMaintenanceStage>(Connection)
                        .RegisterForSuccess<FollowingProcedureStage>(OnManualControlSuceeded)
                        .RegisterForFailure<FollowingProcedureStage>(OnManualControlFailed)
                        .RegisterForFailure<TransmissionStage>(OnTransmissionFailed)
                        .RegisterForFailure<IStage>(a => PerformRollback(a, payload))
                        .Build();

            PipelineResult result = await _pipeline.RunAsync(payload)
                                                   .ConfigureAwait(false);

            // Converts the pipeline outcome into the result type the base context works with.
            return ApplyResult.FromPipelineResult(result);
        }

        public override Task NavigateNext(MenuBaseViewModel sender, NavigationMode mode)
        {
            // Manual-control menus are handled before any state check, so they behave the same in
            // every state.
            if (sender is IManualControlMenu)
            {
                // Back closes only the manual-control menu, while Cancel asks the running pipeline
                // to stop.
                if (mode == NavigationMode.Back) // End of sub pipeline
                {
                    return NavigationService.Close(sender);
                }

                if (mode == NavigationMode.Cancel) // Cancelled sub pipeline
                {
                    return _pipeline.TryCancelAsync();
                }

                // Any mode other than Back or Cancel moves forward from the manual-control menu.
                return NavigationService.Navigate(sender);
            }
            
            // Assume we are in CommissionWizard mode

            if (_state != InitialCommissioningState.CommissionWizard)
            {
                // Outside the wizard, a forward step from an ordinary menu just closes that menu.
                return NavigationService.Close(sender);
            }

            // Reaching the last setup-wizard menu ends the wizard and opens the overview instead
            // of another menu.
            if (IsLastItemOfSetup(sender))
            {
                return NavigateToOverview();
            }

            // Uses the filter from the last NavigateToFirstWithFilter call; before any such call
            // the field is null.
            MenuBaseViewModel nextMenu = FirstAvailableMenuAfter(sender, _navigatableMenusFilter);

            return NavigationService.Navigate(nextMenu);
        }

        public override Task NavigateNext(NavigationMode mode)
        {
            if (_state == InitialCommissioningState.CommissionWizard) // Started
            {
                return NavigateToOverview();
            }

            if (_state == InitialCommissioningState.Overview) // Performed from overview
            {
                _state = InitialCommissioningState.FinishingLearningTrips;
                return NavigateToFirstWithFilter(MenuBaseViewModelFilters.ManualInput);
            }

            // Any state other than CommissionWizard or Overview ignores the request.
            return Task.CompletedTask;
        }

        public override Task NavigateToFirstWithFilter(IFilter<MenuBaseViewModel> filter)
        {
            _navigatableMenusFilter = filter;
            // Stores the filter before navigating so later NavigateNext calls keep using it.
            return base.NavigateToFirstWithFilter(filter);
        }

        protected override void OnLifecycleStarted()
        {
            base.OnLifecycleStarted();

            // Pre-marks the first manual-input menu and the setup overview with system origin
            // when the lifecycle starts.
            Lifecycle.Mark(MenuFilters.ManualInput.ReturningFirst(), ValueOrigin.System);
            Lifecycle.Mark(MenuFilters.SetupOverview, ValueOrigin.System);
        }

        /// <summary>
        /// Picks the initializer by whether a template was supplied to the constructor.
        /// </summary>
        protected override ITimestampMediatorInitializer TimestampMediatorInitializer =>
            Template == null
            ? TimestampMediatorInitializers.InitialCommissioning
            : TimestampMediatorInitializers.InitialCommissioningWithTemplate;


        protected Template Template { get; }

        protected DopNumber DopNumber { get; }

        private Task NavigateToOverview()
        {
            _state = InitialCommissioningState.Overview;
            return NavigationService.Navigate<OverviewInitialMenuSettingsViewModel, IMenuWorkingContext>(this);
        }

        private Boolean IsLastItemOfSetup(MenuBaseViewModel menu)
        {
            // LastOrDefault returns null when no setup-wizard menus exist, and then no non-null
            // menu counts as the last one.
            return MenuItemsForFilter(MenuBaseViewModelFilters.SetupWizard).LastOrDefault() == menu;
        }

        private void OnManualControlSuceeded(FollowingProcedureStage stage)
        {
            // NavigateNext(mode) has no branch for this state, so after success it does nothing.
            _state = InitialCommissioningState.FinishedLearningTrips;
        }

        private void OnManualControlFailed(FollowingProcedureStage stage)
        {
            // Returning to Overview means a later NavigateNext(mode) again leads to the
            // manual-input menus.
            _state = InitialCommissioningState.Overview;
        }

        private void OnTransmissionFailed(TransmissionStage stage)
        {
            _state = InitialCommissioningState.Overview;
        }

        private void PerformRollback(IStage failedStage, DevicePayload payload)
        {
            // The handler is synchronous, so the restore task is not awaited and its failures are
            // passed to InterceptFailures.
            RestoreManager.RestoreAsync(payload.RestorePoint).InterceptFailures();
        }
    }
}
