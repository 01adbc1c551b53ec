/*
 * Holds the connected-device state for service and maintenance mode. It decides where menu
 * navigation goes, and when changes are applied it runs a staged pipeline against the device. A
 * manual-control menu does not open a detail page: it is marked for transmission and the user gets
 * an alert. OnApplyAsync builds the transmit pipeline and keeps it in _pipeline, and NavigateNext
 * later uses that field to cancel a manual-control run. When the transmission stage fails, a
 * second pipeline with only a reload stage runs. NavigateTo wraps the target view model whenever
 * the presentation mode is not Default.
 */
using Torvitec.BlueControl.Core.Menus;
using MvvmCross.Logging;
using SAL.BlueConnect.API.Devices;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.BlueControl.Core.Pipelining.Stages;
using MvvmCross.Navigation;
using MvvmCross.IoC;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using System;
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.ManualControl.Stages;
using System.Linq;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Menus.Journaling;
using Torvitec.BlueControl.Core.Menus.Timing.Initialization;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Localization;
using MvvmCross.Localization;
using Torvitec.BlueControl.Core.Extensions.MvvmCross.IoC;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Contexts
{
    public class ServiceAndMaintenanceContext : BaseDeviceConnectionContext
    {
        #region Private fields

        /// <summary>
        /// Used only to show the alert after a manual-control menu has been marked.
        /// </summary>
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Set by OnApplyAsync. NavigateNext cancels through it, so a cancel from a manual-control
        /// menu expects an apply to have started first.
        /// </summary>
        private IPipeline _pipeline;

        #endregion

        #region Construction

        public ServiceAndMaintenanceContext(IMvxIoCProvider iocProvider,
                                            IMvxNavigationService navigationService,
                                            IUserDialogs userDialogs,
                                            IDeviceConnection connection,
                                            IMenuLifecycle lifecycle,
                                            IEnumerable<MenuBaseViewModel> menusEnumerable,
                                            IMvxLogProvider logProvider)
            : base(navigationService, connection, lifecycle, menusEnumerable, logProvider, iocProvider)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _userDialogs = userDialogs;
        }

        #endregion


        #region NavigateTo

        /// <summary>
        /// Manual-control menus are marked and announced here. Every other menu goes to the base
        /// navigation.
        /// </summary>
        public override async Task NavigateDetail(MenuBaseViewModel sender)
        {
            if (sender is IManualControlMenu)
            {
                // The model is captured before marking, so the alert text uses this menu's number
                // and text.
                var menu = sender.Model;
                // Reverted means the mark did not take effect, so no alert is shown.
                if (MarkMenu(sender.MenuIndex, ValueOrigin.UserInitiated) == MenuChangeResult.Reverted)
                    return;

                await AlertMarkedManualControlMenuAsync(menu)
                    .ConfigureAwait(false);
                return;
            }
            // Reached only for menus that are not manual-control menus.
            await base.NavigateDetail(sender).ConfigureAwait(false);
        }

        #endregion

        private Task AlertMarkedManualControlMenuAsync(Menus.Concept.Menu menu)
        {
            // The localized template gets the menu number as its argument, and the menu text
            // becomes the dialog title.
            string message = Strings.LanguageBinder.GetText("menu_manual_control_marked_for_transmission", menu.Number);
            return _userDialogs.AlertAsync(message, menu.Text);
        }

        #region Navigate next / cancel

        public override Task NavigateNext(MenuBaseViewModel sender, NavigationMode mode)
        {
            // Cancel on a manual-control menu stops the running pipeline instead of closing the
            // page. Any other mode or menu closes the sender.
            if (sender is IManualControlMenu && mode == NavigationMode.Cancel)
                return _pipeline.TryCancelAsync();

            return NavigationService.Close(sender);
        }

        #endregion

        #region Navigate by startup action

        public override async Task<MenuBaseViewModel> NavigateTo(MenuIndex index, MenuPresentationMode presentationMode)
        {
            // FirstOrDefault returns null when no menu has this index, and that null is passed on
            // to the wrapping step and to navigation.
            var viewModel = MenuItems.FirstOrDefault(m => m.MenuIndex == index);
            viewModel = DetermineNavigatableViewModelFor(viewModel, presentationMode);

            await NavigationService.Navigate(viewModel)
                .ConfigureAwait(false);

            return viewModel;
        }

        #endregion

        #region Apply

        /// <summary>
        /// The child container adds the lifecycle and device as singletons, so the stages built
        /// from it can resolve both. The parent container is left unchanged.
        /// </summary>
        protected override async Task<ApplyResult> OnApplyAsync()
        {
            var container = IocProvider.CreateChildContainer(c =>
            {
                c.RegisterSingleton(Lifecycle);
                c.RegisterSingleton(Device);
            });

            // Tags the request with the service-and-maintenance mode so the stages know which mode
            // they run in.
            var request = new DevicePayload(ServiceMode.SERVICE_MAINTENANCE);

            // Stages run in the order added: evaluate lifecycle, transmit, delay, following
            // procedure, reload, then present the control response. OnTransmissionFailed is
            // registered only for failures of the transmission stage.
            _pipeline = new PipelineBuilder(container, container.Resolve<IStageConstructionService>())
                .Add<EvaluateLifecycleStage>(this)
                .Add<TransmissionStage>()
                .Add<Core.Pipelining.Stages.DelayStage>()
                .Add<FollowingProcedureStage>(this)
                .Add<ReloadStage>(this)
                .Add<PresentControlResponseStage>()
                .RegisterForFailure<TransmissionStage>(OnTransmissionFailed)
                .Build();

            var result = await _pipeline.RunAsync(request).ConfigureAwait(false);
            // Converts the pipeline outcome into the ApplyResult that callers inspect, for example
            // through StageFailed.
            return ApplyResult.FromPipelineResult(result);
        }

        /// <summary>
        /// In Default mode the view model is used as it is. In any other mode it is wrapped in a
        /// WrappedMenuControlViewModel that gets this context through Prepare.
        /// </summary>
        private MenuBaseViewModel DetermineNavigatableViewModelFor(MenuBaseViewModel viewModel, MenuPresentationMode presentationMode)
        {
            if (presentationMode == MenuPresentationMode.Default)
                return DetermineNavigatableViewModelFor(viewModel);

            // The wrapped view model is registered in a child container, so constructing
            // WrappedMenuControlViewModel can resolve it.
            var menuControlViewModel = IocProvider
                .CreateChildContainer(c => c.RegisterSingleton(viewModel))
                .IoCConstruct<WrappedMenuControlViewModel>();

            menuControlViewModel.Prepare(this);

            return menuControlViewModel;
        }

        /// <summary>
        /// Runs after a failed transmission and reloads device data with its own single-stage
        /// pipeline. It does not replace _pipeline.
        /// </summary>
        private Task OnTransmissionFailed(TransmissionStage failedStage)
        {
            var container = IocProvider.CreateChildContainer(c =>
            {
                c.RegisterSingleton(Lifecycle);
                c.RegisterSingleton(Device);
            });

            var request = new DevicePayload(ServiceMode.SERVICE_MAINTENANCE);
            // The reload request is added explicitly, because this pipeline has no earlier stages
            // that could supply one.
            request.AddRequest(new ReloadRequest());

            var pipeline = new PipelineBuilder(container, container.Resolve<IStageConstructionService>())
                .Add<ReloadStage>(this)
                .Build();

            return pipeline.RunAsync(request);
        }

        #endregion

        #region Timestamp mediator initializer

        /// <summary>
        /// Selects the service-maintenance variant used by the base context.
        /// </summary>
        protected override ITimestampMediatorInitializer TimestampMediatorInitializer =>
            TimestampMediatorInitializers.ServiceMaintenance;

        #endregion
    }
}
