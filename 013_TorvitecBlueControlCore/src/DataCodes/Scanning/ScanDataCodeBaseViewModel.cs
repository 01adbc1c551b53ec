/*
 * Base view model for data code scanning pages. It keeps a scan state, and every write of State
 * re-evaluates the loading overlay and raises IsBusy. Scan, button and back commands call virtual
 * handlers, and subclasses supply the scan handling and texts. On each appearing the camera
 * permission is queried without prompting. IsInitializing stays true until that query completes.
 * The page result is delivered once through the close completion source by SetResult.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Bluetooth;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Navigation.Results;
using Torvitec.BlueControl.Core.Permissions;
using Torvitec.BlueControl.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.DataCodes.Scanning
{
    public abstract class ScanDataCodeBaseViewModel : PageViewModelWithResult<PayloadResult>
    {
        private readonly IPermissionsService _permissionService;
        private readonly ILegalNavigationService _legalNavigationService;

        /// <summary>
        /// Each command is created lazily on first read and then reused.
        /// </summary>
        private IMvxAsyncCommand<DataCodeScanResult> _scanResultCommand;
        private IMvxAsyncCommand _continueWithManualConfigurationCommand;
        private IMvxAsyncCommand _navigateBackCommand;
        private IMvxAsyncCommand _devicesInRangeCommand;
        private IMvxAsyncCommand _showQrCodePositionHintCommand;

        private bool _canUseCamera;
        private bool _hasError;
        private bool _isInitializing;
        private ScanState _scanState;
        /// <summary>
        /// Set when the view is destroyed without finishing; the next appearing then keeps the
        /// current State instead of restarting scanning.
        /// </summary>
        private bool _viewChanged;

        public abstract bool HasContinueButton { get; }
        public abstract bool HasDeviceDiscoveryButton { get; }
        public abstract string TitleText { get; }
        public abstract bool ShowLegalActions { get; }

        protected IUserDialogs UserDialogs { get; }
        protected IMvxNavigationService NavigationService { get; }
        protected IVibrationService VibrationService { get; }
        /// <summary>
        /// Built through IoC in the constructor and disposed together with this view model.
        /// </summary>
        public BleAvailabilityViewModel BleAvailability { get; set; }

        public string BleUnavailableMessage => Strings.NoConnectionWithoutBluetooth;

        protected ScanDataCodeBaseViewModel(IUserDialogs userDialogs, IMvxNavigationService navigationService,
            IVibrationService vibrationService, IPermissionsService permissionsService, IMvxIoCProvider iocProvider,
            ILegalNavigationService legalNavigationService)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(vibrationService, nameof(vibrationService));
            Guard.NotNull(permissionsService, nameof(permissionsService));
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(legalNavigationService, nameof(legalNavigationService));

            UserDialogs = userDialogs;
            NavigationService = navigationService;
            VibrationService = vibrationService;
            _permissionService = permissionsService;
            _legalNavigationService = legalNavigationService;
            BleAvailability = iocProvider.IoCConstruct<BleAvailabilityViewModel>();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Title is refreshed from the subclass's TitleText on every appearing.
            Title = TitleText;

            // Bluetooth availability is refreshed without awaiting; failures are intercepted.
            BleAvailability.UpdateAsync().InterceptFailures();

            // A recreated view re-applies the overlay for the state it had; a fresh one starts
            // initializing in the Scanning state.
            if (_viewChanged)
            {
                EvaluateLoadingState();
                _viewChanged = false;
            }
            else
            {
                IsInitializing = true;
                State = ScanState.Scanning;
            }

            // Fire and forget, started after IsInitializing is set; the permission check clears
            // IsInitializing when it completes.
            CheckPermissions().InterceptFailures();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            // A destroy with viewFinishing true is a final close, so the flag stays false.
            if (!viewFinishing)
            {
                _viewChanged = true;
            }
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            HideActivityIndicator();
            // Completes a still-pending result with a null payload. TrySetResult ignores later
            // calls, so a result set earlier, such as a scan, is kept.
            SetResult(null);
        }

        /// <summary>
        /// Unlike CheckPermissions, this requests the permission set; its outcome updates
        /// CanUseCamera and HasError.
        /// </summary>
        public async Task AskForPermissions()
        {
            var result = await _permissionService.EnsureHasPermissionsAsync(PermissionSet.TeachNewDevice).ConfigureAwait(false);
            CanUseCamera = result;
        }

        #region Bindable Properties

        public bool CanUseCamera
        {
            get => _canUseCamera;
            // HasError is always set to the inverse of CanUseCamera, so here it reflects only
            // camera permission.
            private set
            {
                SetProperty(ref _canUseCamera, value);
                HasError = !CanUseCamera;
            }
        }

        public bool HasError
        {
            get => _hasError;
            private set => SetProperty(ref _hasError, value);
        }

        public bool IsInitializing
        {
            get => _isInitializing;
            set => SetProperty(ref _isInitializing, value);
        }

        /// <summary>
        /// Any state other than Scanning, including Inactive, Processing, Closing and Error, counts
        /// as busy.
        /// </summary>
        public bool IsBusy => State != ScanState.Scanning;

        public ScanState State
        {
            get => _scanState;
            // The value is stored with no change notification for State itself; only IsBusy is
            // raised, and only when loading indicators are shown.
            set
            {
                _scanState = value;
                EvaluateLoadingState();
            }
        }

        public virtual string HeaderText => string.Empty;
        public virtual string SubheaderText => string.Empty;
        public virtual string DescriptionText => string.Empty;
        public virtual string ButtonText => string.Empty;
        protected virtual string LoadingText => Strings.CommonLoading;
        protected virtual bool ShowsLoadingIndicators => true;

        /// <summary>
        /// Scan results are accepted only while not busy, i.e. in the Scanning state.
        /// </summary>
        public IMvxAsyncCommand<DataCodeScanResult> ScanResultCommand => _scanResultCommand ?? (_scanResultCommand = new MvxAsyncCommand<DataCodeScanResult>(OnScanResult, _ => !IsBusy));

        public IMvxAsyncCommand BottomButtonCommand => _continueWithManualConfigurationCommand ?? (_continueWithManualConfigurationCommand = new MvxAsyncCommand(OnContinueButtonPressed));

        public IMvxAsyncCommand OnBackPressedCommand => _navigateBackCommand ?? (_navigateBackCommand = new MvxAsyncCommand(OnBackPressed));

        public IMvxAsyncCommand TextButtonDevicesInRangeCommand => _devicesInRangeCommand ?? (_devicesInRangeCommand = new MvxAsyncCommand(OnTextButtonClicked));

        public IMvxAsyncCommand ShowQrCodePositionHintCommand => _showQrCodePositionHintCommand ?? (_showQrCodePositionHintCommand = new MvxAsyncCommand(OnShowQrCodePositionHintButtonClicked));

        /// <summary>
        /// The legal commands are passed through from the legal navigation service unchanged.
        /// </summary>
        public IMvxAsyncCommand NavigateToImprintCommand => _legalNavigationService.NavigateToImprintCommand;

        public IMvxAsyncCommand NavigateToLicenseInfoCommand => _legalNavigationService.NavigateToLicenseInfoCommand;

        public IMvxAsyncCommand NavigateToSupportedControlsCommand => _legalNavigationService.NavigateToSupportedControlsCommand;

        #endregion Bindable Properties

        protected virtual Task OnContinueButtonPressed()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnBackPressed()
        {
            // By default back just closes this page; subclasses may set a result or log out first.
            return NavigationService.Close(this);
        }

        protected virtual Task OnTextButtonClicked()
        {
            return Task.CompletedTask;
        }

        protected abstract Task OnScanResult(DataCodeScanResult scanResult);

        /// <summary>
        /// Only queries the permission, never prompts. It clears IsInitializing after CanUseCamera
        /// is set.
        /// </summary>
        public async Task CheckPermissions()
        {
            var result = await _permissionService.IsPermissionGranted(PermissionSet.TeachNewDevice).ConfigureAwait(false);
            CanUseCamera = result;

            IsInitializing = false;
        }

        protected void SetResult(object result)
        {
            // CloseCompletionSource may be null, in which case nothing is delivered; the first
            // call wins.
            CloseCompletionSource?.TrySetResult(new PayloadResult(result));
        }

        private void ShowActivityIndicator() => UserDialogs.ShowLoading(LoadingText, MaskType.Black);

        private void HideActivityIndicator() => UserDialogs.HideLoading();

        private void EvaluateLoadingState()
        {
            // Subclasses that disable indicators skip both the overlay and the IsBusy
            // notification.
            if (!ShowsLoadingIndicators) return;

            // For example, Processing and Closing show the overlay, while Scanning, Inactive and
            // Error hide it.
            if (State == ScanState.Processing || State == ScanState.Closing) ShowActivityIndicator();
            else HideActivityIndicator();

            RaisePropertyChanged(() => IsBusy);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Nulling the property makes a repeated dispose do nothing.
            BleAvailability?.Dispose();
            BleAvailability = null;
        }

        protected virtual Task OnShowQrCodePositionHintButtonClicked()
        {
            return Task.CompletedTask;
        }
    }
}
