/*
 * Handles results from a QR code scanner page. Each scanned string is processed under an async
 * lock, and a successful one navigates to TeachingViewModel with a QRCodeParameter, then closes
 * this page so later scans are dropped. A result that fails with a FormatException or
 * ArgumentNullException shows a toast instead, and the same failing value is not reported again
 * until a five second timer clears it. Camera availability comes from the permission service,
 * either checked when the view appears or requested through CheckPermissionsAsync, and is mirrored
 * into ErrorMessage and HasError.
 */
using Acr.UserDialogs;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Threading;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class QRCodeScannerViewModel : PageViewModel
    {
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IPermissionsService _permissionService;
        private readonly IUserDialogs _userDialogs;
        private readonly ILogger _logger;
        /// <summary>
        /// Serializes OnScanResult, so a second scan waits until the first has finished navigating
        /// and set _closed instead of starting a second navigation.
        /// </summary>
        private readonly AsyncLock _handlingScanResultLock = new AsyncLock();

        /// <summary>
        /// How long a failed value stays suppressed and its toast stays up before the reset
        /// continuation in OnScanFailure clears both.
        /// </summary>
        private static readonly TimeSpan FailedAttemptResetAfter = TimeSpan.FromSeconds(5.0);

        private IMvxAsyncCommand<string> _scanResultCommand;

        /// <summary>
        /// These three fields are shared between OnScanFailure and its delayed reset continuation.
        /// They hold the last rejected value, the token that cancels its pending reset, and the
        /// handle of the toast shown for it.
        /// </summary>
        private string _latestFailedAttemptValue;
        private CancellationTokenSource _latestFailedAttemptResetCancellation;
        private IDisposable _latestFailedAttemptDialog;

        private bool _closed;

        private string _errorMessage;
        private bool _canUseCamera;

        public bool HasError
        {
            get
            {
                return ErrorMessage != null;
            }
        }

        public bool CanUseCamera
        {
            get
            {
                return _canUseCamera;
            }
            private set
            {
                SetProperty(ref _canUseCamera, value);
                // Losing camera access overwrites any message with the no-access text. Regaining
                // access clears the message only when it is that text, so an unrelated error stays
                // visible.
                if (!value)
                {
                    ErrorMessage = Strings.QrcodescannerCameraNoaccess;
                }
                else if (ErrorMessage == Strings.QrcodescannerCameraNoaccess)
                {
                    ErrorMessage = null;
                }
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                if (SetProperty(ref _errorMessage, value))
                {
                    RaisePropertyChanged(() => HasError);
                }
            }
        }

        public QRCodeScannerViewModel(IMvxExtendedNavigationService navigationService, IPermissionsService permissionService, IUserDialogs userDialogs, ILogger logger)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(permissionService, nameof(permissionService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(logger, nameof(logger));

            _navigationService = navigationService;
            _permissionService = permissionService;
            _userDialogs = userDialogs;
            _logger = logger;

            Title = Strings.ActionTeachNewDevice;
        }

        public async Task CheckPermissionsAsync()
        {
            var permissionStatus = await _permissionService.EnsureHasPermissionsAsync(PermissionSetTelnoTra.TeachNewDevice).ConfigureAwait(continueOnCapturedContext: false);

            CanUseCamera = permissionStatus;
        }

        public IMvxAsyncCommand<string> ScanResultCommand
        {
            get
            {
                // Created on first access and cached, so every binding sees the same command
                // instance.
                return _scanResultCommand ?? (_scanResultCommand = new MvxAsyncCommand<string>(OnScanResult));
            }
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Fetch permission
            var permissionCheckTask = _permissionService.IsPermissionGranted(PermissionSetTelnoTra.TeachNewDevice);
            // The continuation runs only when the check completes successfully. A faulted or
            // canceled check leaves CanUseCamera unchanged, and the failure is handed to
            // InterceptFailures on the original task.
            permissionCheckTask.ContinueWith(
                task =>
                {
                    CanUseCamera = task.Result;
                },
                TaskContinuationOptions.OnlyOnRanToCompletion
                );
            permissionCheckTask.InterceptFailures();
        }

        private async Task OnScanResult(string qrCode)
        {
            Guard.NotNull(qrCode, nameof(qrCode));
            using (await _handlingScanResultLock.LockAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                try
                {
                    await OnScanSuccess(qrCode).ConfigureAwait(continueOnCapturedContext: false);
                    _logger.LogInformation("Successfully handled the qr code scan result " + qrCode);
                    return;
                }
                catch (FormatException ex)
                {
                    // Only these two exception types count as an invalid code; exceptions of any
                    // other type propagate out of the command.
                    _logger.LogInformation(ex, "Failed to handle the qr code scan result " + qrCode);
                    OnScanFailure(qrCode, ex);
                    return;
                }
                catch (ArgumentNullException ex)
                {
                    _logger.LogInformation(ex, "Failed to resolve the qr code because it is null");
                    OnScanFailure(qrCode, ex);
                    return;
                }
            }
        }

        private async Task OnScanSuccess(string qrCode)
        {
            // A result that waited on the lock while an earlier one navigated away arrives here
            // after _closed was set and is dropped.
            if (_closed)
            {
                _logger.LogInformation($"Ignoring qr code scan result {qrCode} as this view model is already closed");
                return;
            }

            Guard.NotNull(qrCode, nameof(qrCode));

            // Dispose latest failed attempt dialog if any
            _latestFailedAttemptDialog?.Dispose();
            _latestFailedAttemptDialog = null;

            var parameter = new QRCodeParameter(qrCode);
            await _navigationService.Navigate<TeachingViewModel, QRCodeParameter>(parameter).ConfigureAwait(continueOnCapturedContext: false);
            // Close runs only after navigation to the teaching page has completed. _closed is set
            // last, still inside the lock, so any result waiting on the lock sees it.
            await _navigationService.Close(this).ConfigureAwait(continueOnCapturedContext: false);
            _closed = true;
        }

        private void OnScanFailure(string publicKey, Exception ex)
        {
            // Abort if the value equals the latest failed attempt
            if (_latestFailedAttemptValue == publicKey)
            {
                return;
            }

            // Abort the latest failed attempt value reset
            if (_latestFailedAttemptResetCancellation != null)
            {
                // A different invalid value restarts the window, and canceling the old token keeps
                // the old reset from clearing the new value early.
                _latestFailedAttemptResetCancellation.Cancel();
            }

            // Remember the latest failed attempt
            _latestFailedAttemptValue = publicKey;

            // Setup the next failed attempt value reset
            _latestFailedAttemptResetCancellation = new CancellationTokenSource();
            var cancellationToken = _latestFailedAttemptResetCancellation.Token;
            // After five seconds without another distinct failure, the value is forgotten and the
            // toast dismissed. If the token is canceled first, the delay ends canceled and
            // OnlyOnRanToCompletion skips the continuation. Example: value A fails at 0 s and B at
            // 3 s, so A's reset is canceled and B is cleared at 8 s.
            Task.Delay(FailedAttemptResetAfter, cancellationToken).ContinueWith(
                    _ =>
                    {
                        _latestFailedAttemptValue = null;

                        // Dispose latest failed attempt dialog if any
                        _latestFailedAttemptDialog?.Dispose();
                        _latestFailedAttemptDialog = null;
                    },
                    TaskContinuationOptions.OnlyOnRanToCompletion
                );
            // The returned handle is kept so that the reset continuation or a later successful
            // scan can dismiss this toast.
            _latestFailedAttemptDialog = _userDialogs.Toast(Strings.QrcodescannerScanningInvalidqrcode);
        }
    }
}
