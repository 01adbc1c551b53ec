/*
 * A welcome page that offers two ways into the data-code scanner page. The operator command goes
 * straight there, while the service engineer path requires the Service role. On its first
 * appearance the page tries to restore the Service role from a password hash kept in settings, and
 * if that works it moves on to the scanner by itself; a failed restore empties the stored hash.
 * Without the role, the service path opens the password page with remembering allowed and goes on
 * only when the result reports success. The legal-page commands are forwarded from another
 * navigation service.
 */
using System;
using System.Threading.Tasks;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Services;
using Torvitec.BlueControl.Core.Settings;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Plugin.DeviceInfo.Abstractions;
using Acr.UserDialogs;
using Xamarin.Essentials;
using DevicePlatform = Xamarin.Essentials.DevicePlatform;

namespace Torvitec.BlueControl.Core.Authorization.ViewModels
{
    public class SelectRoleViewModel : PageViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAuthorizationService _authorizationService;
        private readonly ISettingsService _settingsService;
        private readonly IPasswordAuthorizationService _passwordAuthorizationService;
        private readonly IUserDialogs _userDialogs;
        private readonly ILegalNavigationService _legalNavigationService;
        private IMvxAsyncCommand _proceedAsOperatorCommand;
        private IMvxAsyncCommand _proceedAsServiceEngineerCommand;
        private bool _visible;

        public string HeaderTitle => Strings.Welcome;

        /// <summary>
        /// Limits the automatic login-and-navigate step to the first appearance. It is cleared once
        /// that attempt finishes without throwing, whether or not navigation happened.
        /// </summary>
        private bool _isFirstStart = true;


        public SelectRoleViewModel(
            IMvxNavigationService navigationService, 
            IDeviceInfo deviceInfo,
            IAuthorizationService authorizationService,
            ISettingsService settingsService,
            IPasswordAuthorizationService passwordAuthorizationService, 
            IUserDialogs userDialogs,
            ILegalNavigationService legalNavigationService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(deviceInfo, nameof(deviceInfo));
            Guard.NotNull(authorizationService, nameof(authorizationService));
            Guard.NotNull(settingsService, nameof(settingsService));
            Guard.NotNull(passwordAuthorizationService, nameof(passwordAuthorizationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(legalNavigationService, nameof(legalNavigationService));

            _navigationService = navigationService;
            _authorizationService = authorizationService;
            _settingsService = settingsService;
            _passwordAuthorizationService = passwordAuthorizationService;
            _userDialogs = userDialogs;
            _legalNavigationService = legalNavigationService;

            Title = Strings.Enrollment;
            Caption = Strings.EnrollmentCaption;
        }

        /// <summary>
        /// Read through from the legal navigation service on every access rather than cached here.
        /// </summary>
        public IMvxAsyncCommand NavigateToImprintCommand => _legalNavigationService.NavigateToImprintCommand;

        public IMvxAsyncCommand NavigateToLicenseInfoCommand => _legalNavigationService.NavigateToLicenseInfoCommand;

        public IMvxAsyncCommand NavigateToSupportedControlsCommand => _legalNavigationService.NavigateToSupportedControlsCommand;

        public IMvxAsyncCommand ProceedAsOperatorCommand => _proceedAsOperatorCommand
            ?? (_proceedAsOperatorCommand = new MvxAsyncCommand(OpenDataCodeScanner));

        public IMvxAsyncCommand ProceedAsServiceEngineerCommand => _proceedAsServiceEngineerCommand
            ?? (_proceedAsServiceEngineerCommand = new MvxAsyncCommand(AuthenticateAsAdmin));

        public override void ViewAppeared()
        {
            _visible = true;

            base.ViewAppeared();

            // ViewAppeared is synchronous, so the returned task is not awaited but handed to
            // InterceptFailures.
            NavigateToScannerIfLoggedInAsync().InterceptFailures();

            if (DeviceInfo.Platform == DevicePlatform.UWP)
                _ = new EventHandler<EventArgs>((sender, args) => { }).Method;
        }


        public override void ViewDisappearing()
        {
            _visible = false;

            base.ViewDisappearing();
        }

        private async Task NavigateToScannerIfLoggedInAsync()
        {
            if (!_isFirstStart)
                return;

            RenewLogin();

            if (LoggedIn)
            {
                await NavigateToScannerAsync()
                    .ConfigureAwait(false);
            }

            _isFirstStart = false;
        }

        private void RenewLogin()
        {
            // Does nothing when Service is already granted. Otherwise it passes the stored hash to
            // TryGrantServiceRole and grants the returned role.
            if (_authorizationService.CurrentContext.IsGranted(Role.Service))
                return;

            var hashedPassword = _settingsService.ServicePasswordHash;

            try
            {
                _authorizationService.CurrentContext.Grant(_passwordAuthorizationService.TryGrantServiceRole(hashedPassword));
            }
            catch (WrongPasswordException)
            {
                // A rejected stored hash is emptied, so later starts do not offer it again.
                _settingsService.ServicePasswordHash = string.Empty;
            }
        }

        /// <summary>
        /// Evaluated on each access against whatever context is current at that moment.
        /// </summary>
        private bool LoggedIn => _authorizationService.CurrentContext.IsGranted(Role.Service);

        private async Task NavigateToScannerAsync()
        {
            await _navigationService.Navigate<ScanDataCodeAndConnectViewModel>()
                .ConfigureAwait(false);
        }

        private async Task AuthenticateAsAdmin()
        {
            // Already holding Service skips the password page and goes straight to the scanner.
            if (LoggedIn)
            {
                await _navigationService.Navigate<ScanDataCodeAndConnectViewModel>()
                    .ConfigureAwait(false);
                return;
            }

            // Opens the password page with no custom closing behaviour and remembering enabled,
            // then awaits its result.
            var passwordEntryResult = await _navigationService.Navigate<PasswordEntryViewModel, PasswordEntryViewModelParams, PasswordEntryResult>(
                    new PasswordEntryViewModelParams(null, true))
                .ConfigureAwait(false);

            // A null or unsuccessful result leaves the user on this page.
            if (passwordEntryResult != null && passwordEntryResult.AuthorizationSucceeded)
            {
                await _navigationService.Navigate<ScanDataCodeAndConnectViewModel>()
                    .ConfigureAwait(false);
            }
        }

        private Task OpenDataCodeScanner()
        {
            // The operator path performs no role check.
            return _navigationService.Navigate<ScanDataCodeAndConnectViewModel>();
        }
    }
}
