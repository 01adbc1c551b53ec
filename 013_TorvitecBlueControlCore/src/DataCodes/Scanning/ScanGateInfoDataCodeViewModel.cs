/*
 * Scans a gate information code for one device and returns its parsed menu values. Prepare must
 * run first with the device identifier, because it picks the parser that every scan uses. A parse
 * with any menu values vibrates for success, moves to Closing and sets a result holding the values
 * and the number. An empty parse shows an import error and resumes scanning. Back delivers a
 * canceled result before closing.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.App.Core.Services;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.Navigation.Results;
using Torvitec.BlueControl.Core.Parser.GateInformationCode;
using Torvitec.BlueControl.Core.Permissions;
using Torvitec.BlueControl.Core.Services;
using Torvitec.Core;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.DataCodes.Scanning
{
    public class ScanGateInfoDataCodeViewModel : ScanDataCodeBaseViewModel, IMvxViewModel<DeviceIdentifier, PayloadResult>
    {
        private readonly IGateInformationParserFactory _gateInformationParserFactory;
        private readonly IDeviceInfo _deviceInfo;
        /// <summary>
        /// Assigned only in Prepare; null until the navigation parameter has been passed.
        /// </summary>
        private IGateInformationParser _gateInformationParser;

        public ScanGateInfoDataCodeViewModel(IUserDialogs userDialogs, IMvxNavigationService navigationService,
            IVibrationService vibrationService, IPermissionsService permissionsService, IGateInformationParserFactory gateInformationParserFactory,
            IMvxIoCProvider iocProvider, ILegalNavigationService legalNavigationService, IDeviceInfo deviceInfo)
            :base(userDialogs, navigationService, vibrationService, permissionsService, iocProvider, legalNavigationService)
        {
            Guard.NotNull(gateInformationParserFactory, nameof(gateInformationParserFactory));
            _gateInformationParserFactory = gateInformationParserFactory;
            _deviceInfo = deviceInfo;
        }

        public void Prepare(DeviceIdentifier parameter)
        {
            _gateInformationParser = _gateInformationParserFactory.ParserForDevice(parameter);
        }

        protected override async Task OnScanResult(DataCodeScanResult scanResult)
        {
            // Throws before any state change when Prepare has not run.
            if (_gateInformationParser == null)
            {
                throw new ArgumentException(
                @"_gateInformationParser has not been initialized. This may be due to a missing navigation parameter. Check if Prepare has been called.");
            }

            State = ScanState.Processing;

            // Success depends only on menu values being present; the returned number is not
            // checked.
            var (dopNumber, menuValues) = _gateInformationParser.Parse(scanResult.Content);

            if (menuValues.Any())
            {
                await OnScanSuccess(menuValues, dopNumber).ConfigureAwait(false);
            }
            else
            {
                await OnScanFailure().ConfigureAwait(false);
            }
        }

        private async Task OnScanSuccess(IMenuValuesSnapshot menuValues, DopNumber dopNumber)
        {
            await VibrationService.VibrateAsync(VibrationIntent.Success).ConfigureAwait(false);

            // Closing keeps the overlay shown and IsBusy true, so no further scan is taken while
            // the page closes.
            State = ScanState.Closing;

            SetResult(new GateInfoResult(menuValues, dopNumber));
        }

        private async Task OnScanFailure()
        {
            // Error hides the overlay; scanning resumes only after the alert is dismissed.
            State = ScanState.Error;

            await VibrationService.VibrateAsync(VibrationIntent.Error).ConfigureAwait(false);
            await UserDialogs.AlertAsync(Strings.DatacodeScanImportError).ConfigureAwait(false);

            State = ScanState.Scanning;
        }

        protected override Task OnBackPressed()
        {
            // The canceled result is set before closing, so the later null result from
            // ViewDisappearing cannot replace it.
            SetResult(GateInfoResult.CanceledResult);
            return base.OnBackPressed();
        }

        protected override Task OnShowQrCodePositionHintButtonClicked()
        {
            // Shows the code position hint for a code on the gate.
            return NavigationService.Navigate<QrCodePositionViewModel, QrCodePositionType>(QrCodePositionType.Gate);
        }

        public override bool HasContinueButton => false;
        public override bool HasDeviceDiscoveryButton => false;

        /// <summary>
        /// On UWP no overlay is shown and IsBusy is not re-raised when the state changes.
        /// </summary>
        protected override bool ShowsLoadingIndicators => _deviceInfo.Platform != DevicePlatform.UWP;

        #region Text Properties

        public override string TitleText => Strings.DatacodeScanImportTitle;
        public override string HeaderText => string.Empty;
        public override string SubheaderText => Strings.DatacodeScanImportSubheader;
        public override string DescriptionText => string.Empty;
        public override bool ShowLegalActions => false;

        #endregion Text Properties
    }
}
