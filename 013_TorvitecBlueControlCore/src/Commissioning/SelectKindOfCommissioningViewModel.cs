/*
 * Lets the user choose how to start the initial commissioning of a connected device: from a
 * scanned door data code, manually, or from a saved template. Prepare stores the connection and
 * menu concept, and every command first awaits InitializeTask before using them. Each path builds
 * a fresh initial-commissioning context through the factory, starts its lifecycle, and navigates
 * into the menu flow. The paths differ in the template, DOP number and filter they pass and in how
 * values are seeded. A separate command disconnects from the device.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.Core;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Commissioning.Navigation;
using Torvitec.BlueControl.Core.Connection;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.Migration;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Navigation.Results;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Filters;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.BlueControl.Core.Templating.Navigation;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using Torvitec.BlueControl.Core.Menus.Filters;
using Torvitec.BlueControl.Core.Extensions;

namespace Torvitec.BlueControl.Core.Commissioning
{
    public class SelectKindOfCommissioningViewModel : PageViewModel<SelectKindOfCommissioningNavigationParameter>,
                                                      IContextAwareViewModel<IConnectionAwareContext>,
                                                      IDisconnectCommandable
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxIoCProvider _iocProvider;
        private readonly IContextFactory _contextFactory;
        private readonly ITemplateMigrationService _templateMigrationService;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Created lazily by the properties below on first access and then reused.
        /// </summary>
        private IMvxAsyncCommand _openDoorDataCodeScannerCommand;
        private IMvxAsyncCommand _openManualCommissioningCommand;
        private IMvxAsyncCommand _openTemplateSelectionCommand;
        private IMvxAsyncCommand _disconnectCommand;

        /// <summary>
        /// Both are set in Prepare and read by CanScanCode and every command.
        /// </summary>
        private IDeviceConnection _deviceConnection;
        private MenuConcept _menuConcept;

        public IMvxAsyncCommand OpenDoorDataCodeScannerCommand
        => _openDoorDataCodeScannerCommand ?? (_openDoorDataCodeScannerCommand = new MvxAsyncCommand(OnOpenDoorDataCodeScanner));
        public IMvxAsyncCommand OpenManualCommissioningCommand
        => _openManualCommissioningCommand ?? (_openManualCommissioningCommand = new MvxAsyncCommand(OnOpenManualCommissioningAsync));
        public IMvxAsyncCommand OpenTemplateSelectionCommand
        => _openTemplateSelectionCommand ?? (_openTemplateSelectionCommand = new MvxAsyncCommand(OnOpenTemplateSelection));
        public IMvxAsyncCommand DisconnectCommand
        => _disconnectCommand ?? (_disconnectCommand = new MvxAsyncCommand(Disconnect));

        /// <summary>
        /// Replaced by whichever commissioning path runs last.
        /// </summary>
        public IConnectionAwareContext Context { get; private set; }

        /// <summary>
        /// Every dependency must be non-null; Title and Caption come from localized strings.
        /// </summary>
        public SelectKindOfCommissioningViewModel(IMvxNavigationService navigationService,
                                                  IMvxIoCProvider iocProvider,
                                                  IContextFactory contextFactory,
                                                  ITemplateMigrationService templateMigrationService,
                                                  IUserDialogs userDialogs)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(contextFactory, nameof(contextFactory));
            Guard.NotNull(templateMigrationService, nameof(templateMigrationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            Title = Strings.SelectCommissioningTitle;
            Caption = Strings.SelectCommissioningCaption;

            _navigationService = navigationService;
            _iocProvider = iocProvider;
            _contextFactory = contextFactory;
            _templateMigrationService = templateMigrationService;
            _userDialogs = userDialogs;
        }

        /// <summary>
        /// Raises CanScanCode only after the connection is stored, so bindings re-read it once the
        /// getter can no longer throw for a missing connection.
        /// </summary>
        public override void Prepare(SelectKindOfCommissioningNavigationParameter parameter)
        {
            base.Prepare(parameter);

            _deviceConnection = parameter.Connection;
            _menuConcept = parameter.MenuConcept;

            RaisePropertyChanged(() => CanScanCode);
        }

        /// <summary>
        /// Throws before Prepare or once the connection has lost its device; otherwise true only
        /// for door controls.
        /// </summary>
        public bool CanScanCode
        {
            get
            {
                if (_deviceConnection == null)
                    throw new InvalidOperationException("Call Prepare before requesting the CanScanCode property. No device connection has been set");
                if (_deviceConnection.ConnectedDevice == null)
                    throw new InvalidOperationException("The device connection has been closed, no information about the previously connected device is available");

                var identifier = _deviceConnection.ConnectedDevice.GetDeviceIdentifier();
                return identifier.IsDoorControl;
            }
        }

        /// <summary>
        /// Waits for initialization so the connection and concept are set before use.
        /// </summary>
        private async Task OnOpenDoorDataCodeScanner()
        {
            await InitializeTask.Task.ConfigureAwait(false);

            // The scanner is built here instead of by type so the same instance can be closed at
            // the end.
            var scanner = _iocProvider.IoCConstruct<ScanGateInfoDataCodeViewModel>();
            var deviceIdentifier = _deviceConnection.ConnectedDevice.GetDeviceIdentifier();

            var result = await _navigationService
                                .Navigate<DeviceIdentifier, PayloadResult>(scanner, deviceIdentifier)
                                .ConfigureAwait(false);

            // A payload that isn't a GateInfoResult leaves the variable null; null or canceled
            // ends the flow without a context.
            result.TryGetValueAs(out GateInfoResult gateInfoDataCodeResult);
            if (gateInfoDataCodeResult == null || gateInfoDataCodeResult.Canceled)
                return;

            // An invalid DOP number only produces a warning; the flow continues and still passes
            // that number to the context.
            if (!gateInfoDataCodeResult.DopNumber.IsValid)
            {
                var message = Strings.LanguageBinder.GetText("initial_menu_settings_invalid_dop_message", gateInfoDataCodeResult.DopNumber);

                // Clears any loading indicator so the alert is visible.
                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync(message,
                                              Strings.InitialMenuSettingsInvalidDopTitle,
                                              Strings.CommonOk)
                            .ConfigureAwait(false);
            }

            // Passes no template and the scanned DOP number.
            Context = _contextFactory.MakeInitialCommissioningContext(_deviceConnection, _menuConcept, null, gateInfoDataCodeResult.DopNumber);
            Context.StartLifecycleWithDefaults();

            // The scanned values are corrected against the menu concept's conditions and then
            // sorted before they are written.
            var gateDataSnapshot = gateInfoDataCodeResult.Values;
            var modifier = new MenuValuesSnapshotCorrector(_menuConcept);
            gateDataSnapshot = modifier.ApplyConditions(gateDataSnapshot);
            gateDataSnapshot = gateDataSnapshot.WithSortedValues();

            // Each value is written in the order WithSortedValues yields and is marked as coming
            // from the system.
            foreach (var (index, value) in gateDataSnapshot)
                Context.SetMenuValue(index, value, ValueOrigin.System);

            // The filter is built from the raw scanned values, not the corrected snapshot.
            await Context.NavigateToFirstWithFilter(MenuBaseViewModelFilters.InitialCommissioningFromDataCode(gateInfoDataCodeResult.Values)).ConfigureAwait(false);

            // The scanner closes only after the commissioning flow has been entered.
            await _navigationService.Close(scanner).ConfigureAwait(false);

            // The toast counts entries in the corrected, sorted snapshot rather than the raw scan.
            _userDialogs.Toast(Strings.LanguageBinder.GetText("datacode_scan_import_success", gateDataSnapshot.Count));
        }

        /// <summary>
        /// Uses the factory overload without template or DOP, default values and the setup wizard
        /// filter.
        /// </summary>
        private async Task OnOpenManualCommissioningAsync()
        {
            await InitializeTask.Task.ConfigureAwait(false);

            Context = _contextFactory.MakeInitialCommissioningContext(_deviceConnection, _menuConcept);
            Context.StartLifecycleWithDefaults();
            await Context.NavigateToFirstWithFilter(MenuBaseViewModelFilters.SetupWizard).ConfigureAwait(false);
        }

        /// <summary>
        /// Lets the user pick a template for this device's identifier; a null result means nothing
        /// was chosen and the method returns.
        /// </summary>
        private async Task OnOpenTemplateSelection()
        {
            await InitializeTask.Task.ConfigureAwait(false);

            var parameter = TemplateSelectionNavigationParameter.SelectTemplatesForDevice(_deviceConnection.ConnectedDevice.GetDeviceIdentifier());
            var template = await _navigationService.Navigate<TemplateSelectionViewModel, TemplateSelectionNavigationParameter, Template>(parameter)
                                                   .ConfigureAwait(false);

            if (template == null)
                return;

            // A template is migrated to the device's control version only when the service reports
            // that it needs migration.
            var deviceControlVersion = await _deviceConnection.ConnectedDevice.GetVersionAsync().ConfigureAwait(false);
            if (_templateMigrationService.NeedsMigration(template, deviceControlVersion))
                await _templateMigrationService.MigrateAsync(template, deviceControlVersion).ConfigureAwait(false);

            // The context gets the template and no DOP number, is seeded from the template with
            // Initial origin under the Setup filter, and then moves forward to the next page.
            Context = _contextFactory.MakeInitialCommissioningContext(_deviceConnection, _menuConcept, template, null);
            Context.StartLifecycleWithTemplate(template, ValueOrigin.Initial, MenuFilters.Setup);
            await Context.NavigateNext(NavigationMode.Forward).ConfigureAwait(false);
        }

        /// <summary>
        /// The command receives the connection through an anonymous object and is executed with
        /// this view model as its parameter.
        /// </summary>
        private Task Disconnect() => CommandFactory.Default
                                                   .Create<DisconnectFromDeviceAsyncCommand>(new { connection = _deviceConnection })
                                                   .ExecuteAsync(this);
    }

    namespace Navigation
    {
        /// <summary>
        /// Carries the connection and the menu concept into Prepare; both must be non-null.
        /// </summary>
        public class SelectKindOfCommissioningNavigationParameter
        {
            public IDeviceConnection Connection { get; }

            public MenuConcept MenuConcept { get; }

            public SelectKindOfCommissioningNavigationParameter(IDeviceConnection connection, MenuConcept menuConcept)
            {
                Guard.NotNull(connection, nameof(connection));
                Guard.NotNull(menuConcept, nameof(menuConcept));

                Connection = connection;
                MenuConcept = menuConcept;
            }
        }
    }
}
