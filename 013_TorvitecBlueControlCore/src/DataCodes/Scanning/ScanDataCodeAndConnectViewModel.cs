/*
 * Drives the scan page that connects to a device from a scanned data code. Device discovery runs
 * while the page is visible. The listener it returns is disposed on disappearing and on dispose. A
 * scan is checked for the data code format and turned into a connection factory, and the connect
 * command runs with the page in the Processing state. Navigating away ends the page with the scan
 * as its result; otherwise scanning resumes. Known failures show an alert and return to scanning.
 * The service role enables the continue button and makes leaving the page a confirmed logout.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.App.Core.Services;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.Commands;
using Torvitec.BlueControl.Core.Configurations;
using Torvitec.BlueControl.Core.Connection;
using Torvitec.BlueControl.Core.Discovery;
using Torvitec.BlueControl.Core.Permissions;
using Torvitec.BlueControl.Core.Services;
using Torvitec.BlueControl.Core.Templating.Navigation;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using Xamarin.Essentials.Interfaces;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.DataCodes.Scanning
{
    public class ScanDataCodeAndConnectViewModel : ScanDataCodeBaseViewModel
    {
        private readonly IDeviceExplorerProvider _deviceExplorerProvider;
        private readonly IDeviceDiscovery _discovery;
        private readonly IAuthorizationService _authorizationService;
        /// <summary>
        /// Handle from StartDiscovery; nulled after disposal so a second dispose call does nothing.
        /// </summary>
        private IDisposable _scanListener;

        /// <summary>
        /// The continue button is offered only to users granted the service role.
        /// </summary>
        public override bool HasContinueButton => _authorizationService.CurrentContext.IsGranted(Role.Service);
        public override bool HasDeviceDiscoveryButton => true;
        /// <summary>
        /// Same check as HasContinueButton; raised again in ViewAppearing so bindings re-read it
        /// each time the page appears.
        /// </summary>
        public bool IsService => _authorizationService.CurrentContext.IsGranted(Role.Service);

        public ScanDataCodeAndConnectViewModel(
            IUserDialogs userDialogs,
            IMvxIoCProvider iocProvider,
            IDeviceExplorerProvider deviceExplorerProvider,
            IMvxNavigationService navigationService,
            IVibrationService vibrationService,
            IPermissionsService permissionsService,
            IAuthorizationService authorizationService,
            ILegalNavigationService legalNavigationService)
            : base(userDialogs, navigationService, vibrationService, permissionsService, iocProvider, legalNavigationService)
        {
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
            Guard.NotNull(authorizationService, nameof(authorizationService));

            _deviceExplorerProvider = deviceExplorerProvider;
            // The discovery instance is taken once from the provider and reused for every
            // appearing.
            _discovery = _deviceExplorerProvider.Discovery;
            _authorizationService = authorizationService;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Discovery starts on each appearing and is stopped by DisposeScanListener in
            // ViewDisappearing.
            _scanListener = _discovery.StartDiscovery();
            RaisePropertyChanged(() => IsService);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // When the build configuration supplies a code, it is fed through OnScanResult as if a
            // QR code had been scanned. The call is not awaited, and its failures are intercepted.
            if (BuildConfigurations.InstantConnectDataCode != null) OnScanResult(DataCodeScanResult.FromQrCode(BuildConfigurations.InstantConnectDataCode)).InterceptFailures();
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();

            DisposeScanListener();
        }

        protected override async Task OnBackPressed()
        {
            // If the user cancels the dialog, nothing else happens; non-service users pass without
            // a dialog.
            if (!await ConfirmLogout().ConfigureAwait(false)) return;

            var logout = CommandFactory.Default.Create<LogoutCommand>();
            await logout.ExecuteAsync(Role.Service).ConfigureAwait(false);

            // After logout the navigation stack is popped back to the role selection page.
            await NavigationService.ChangePresentation(new MvvmCross.Presenters.Hints.MvxPopPresentationHint(typeof(SelectRoleViewModel))).ConfigureAwait(false);
        }

        protected override async Task OnScanResult(DataCodeScanResult scanResult)
        {
            // Inactive makes IsBusy true, which the scan command's can-execute check reads, so no
            // second scan is accepted while this one is handled.
            State = ScanState.Inactive;

            await VibrationService.VibrateAsync().ConfigureAwait(false);

            // A code in another format is rejected with an error vibration and an alert.
            if (!scanResult.IsFormat(DataCodeFormat.Datacode))
            {
                await OnScanFailure(Strings.DatacodeScanErrorNoControlCode).ConfigureAwait(false);
                return;
            }

            try
            {
                var conn = CommandFactory.Default.Create<ConnectToDeviceAsyncCommand>();

                // Exceptions from this step or the connect below of the types caught further down
                // end as an alert instead of leaving the method.
                var connectionFactory = DeviceConnectionFactory.ForDeviceFromCodeScan(_deviceExplorerProvider, scanResult.Content);

                // Processing shows the loading overlay with the connecting text until the state
                // changes.
                State = ScanState.Processing;
                var result = await conn.ExecuteForResultAsync(connectionFactory).ConfigureAwait(false);
                // The scan result is set only when the connect navigated elsewhere; a connect that
                // did not navigate just resumes scanning.
                if (result.Navigated())
                {
                    State = ScanState.Inactive;
                    SetResult(scanResult);
                    return;
                }

                State = ScanState.Scanning;
            }
            catch (Exception e) when (e is InvalidCodeException || e is DeviceNotFoundException)
            {
                // Shown like a wrong format but with no error vibration; the scan already vibrated
                // once. Exceptions of types not caught here leave the method.
                await OnScanFailure(Strings.DatacodeScanErrorNoControlCode, vibrate: false).ConfigureAwait(false);
            }
            catch (ConnectionFailedException e)
            {
                // Shows the connection exception's own message as the alert text.
                await OnScanFailure(e.Message).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Ends this page with an empty-string result, then opens template selection in creation
        /// mode.
        /// </summary>
        protected override Task OnContinueButtonPressed()
        {
            State = ScanState.Inactive;
            SetResult(string.Empty);

            var parameter = TemplateSelectionNavigationParameter.Creation;
            return NavigationService.Navigate<TemplateSelectionViewModel, TemplateSelectionNavigationParameter>(parameter);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the listener here covers a dispose that happens without a preceding
            // ViewDisappearing.
            base.Dispose(disposing);

            DisposeScanListener();
        }

        #region Text Properties

        public override string TitleText => Strings.DatacodeScanTeachingHeader;
        public override string HeaderText => Strings.DatacodeScanTeachingHeader;
        public override string SubheaderText => Strings.DatacodeScanTeachingSubheader;
        public override string DescriptionText => Strings.DatacodeScanTemplateDescription;
        public override string ButtonText => Strings.ManageTemplates;

        public override bool ShowLegalActions => true;
        protected override string LoadingText => Strings.DeviceconnectionConnecting;

        #endregion Text Properties

        /// <summary>
        /// Sets Error, which hides the overlay, and waits for the alert to be dismissed before
        /// returning to Scanning. Scans stay blocked until the user acknowledges the alert.
        /// </summary>
        private async Task OnScanFailure(string message, bool vibrate = true)
        {
            State = ScanState.Error;

            if (vibrate) await VibrationService.VibrateAsync(VibrationIntent.Error).ConfigureAwait(false);

            await UserDialogs.AlertAsync(message, Strings.ConnectFailedTitle).ConfigureAwait(false);
            State = ScanState.Scanning;
        }

        private void DisposeScanListener()
        {
            _scanListener?.Dispose();
            _scanListener = null;
        }

        /// <summary>
        /// Ends this page with an empty result and opens the list of devices found in range.
        /// </summary>
        protected override Task OnTextButtonClicked()
        {
            State = ScanState.Inactive;
            SetResult(string.Empty);

            return NavigationService.Navigate<DiscoverDevicesInRangeViewModel>();
        }

        private async Task<bool> ConfirmLogout()
        {
            // Only a service user is asked. Its result is true when the user confirms the logout.
            if (IsService)
            {
                var config = new ConfirmConfig()
                {
                    Title = Strings.AuthorizationLogoutTitle,
                    Message = Strings.AuthorizationLogoutMessage,
                    OkText = Strings.AuthorizationLogoutConfirm
                };
                return await UserDialogs.ConfirmAsync(config).ConfigureAwait(false);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Shows the code position hint for a code on the device.
        /// </summary>
        protected override Task OnShowQrCodePositionHintButtonClicked()
        {
            return NavigationService.Navigate<QrCodePositionViewModel, QrCodePositionType>(QrCodePositionType.Device);
        }
    }
}
