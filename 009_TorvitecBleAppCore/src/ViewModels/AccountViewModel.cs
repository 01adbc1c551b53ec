/*
 * Shows the signed-in user's account page: stored login name and phone number, login status and
 * the state of the remote backup, with commands for logging out, deleting the account, running a
 * backup and opening the pages that change password, mobile number or email. Each time the view
 * appears, three independent loads refresh this data without being awaited, and a messenger
 * subscription waits for a logout that finishes elsewhere. Before the account-changing actions
 * run, the backup service's multiple-login check and a fresh login check are both awaited. Backup
 * results are turned into localized text and shown as toasts, followed by a new status query.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Backup;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.UserInteraction;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Plugin.Messenger;
using PhoneNumbers;
using SAL.DynamicStorage;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class AccountViewModel : PageViewModel
    {
        #region member

        private readonly IUserAuthenticationService _authenticationService;
        private readonly IBackupService _backupService;
        private readonly IDynamicStorageManager<PersistableLoginData> _loginDataStorage;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly ILogger _logger;
        private readonly IMvxMessenger _messageBus;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxLanguageBinder _languageBinder;
        /// <summary>
        /// Optional culture from the constructor. When it is null, the Culture property falls back
        /// to the current UI culture, read again on every access.
        /// </summary>
        private readonly CultureInfo _culture;
        /// <summary>
        /// Holds the messenger token for the logout-finished message; the MvvmCross messenger
        /// delivers a subscription only while its token is kept alive.
        /// </summary>
        private IDisposable _logoutFinishedSubscription;
        private string _backupDateTime;
        private string _backupDevice;
        private string _backupState;
        private string _userEmail;
        private string _mobileNumber;
        private bool _isUserAuthenticated;
        private bool _backupIsBusy;
        private IMvxCommand _openChangePasswordCommand;
        private IMvxCommand _openChangeMobileNumberCommand;
        private IMvxCommand _openChangeEmailCommand;
        private IMvxAsyncCommand _logoutCommand;
        private IMvxAsyncCommand _triggerBackupCommand;
        private IMvxAsyncCommand _deleteAccoundCommand;
        /// <summary>
        /// Drives all backup date formatting through DateFormat, so an injected culture gives the
        /// same output on any device.
        /// </summary>
        private CultureInfo Culture => _culture ?? CultureInfo.CurrentUICulture;
        private DateTimeFormatInfo Format => Culture.DateTimeFormat;

        #endregion

        #region properties

        /// <summary>
        /// Returns whether a backup operation is in progress or not
        /// </summary>
        public bool BackupIsBusy
        {
            get
            {
                return _backupIsBusy;
            }

            private set
            {
                SetProperty(ref _backupIsBusy, value);
            }
        }

        /// <summary>
        /// Remote time is already localized when setting this property
        /// </summary>
        public string BackupDateTime
        {
            get
            {
                return _backupDateTime;
            }

            private set
            {
                SetProperty(ref _backupDateTime, value);
            }
        }

        public string BackupDevice
        {
            get
            {
                return _backupDevice;
            }

            private set
            {
                SetProperty(ref _backupDevice, value);
            }
        }

        public string BackupState
        {
            get
            {
                return _backupState;
            }

            private set
            {
                SetProperty(ref _backupState, value);
            }
        }

        public string UserEmail
        {
            get
            {
                return _userEmail;
            }

            private set
            {
                SetProperty(ref _userEmail, value);
            }
        }

        public string MobileNumber
        {
            get
            {
                return _mobileNumber;
            }

            private set
            {
                SetProperty(ref _mobileNumber, value);
            }
        }

        public bool IsUserAuthenticated
        {
            get
            {
                return _isUserAuthenticated;
            }

            private set
            {
                SetProperty(ref _isUserAuthenticated, value, nameof(IsUserAuthenticated));
            }
        }

        /// <summary>
        /// Returns a command that navigates to the change password page
        /// </summary>
        public IMvxCommand OpenChangePasswordCommand => _openChangePasswordCommand ??= new MvxAsyncCommand(OpenChangePassword);

        /// <summary>
        /// Returns a command that navigates to the change mobile number page
        /// </summary>
        public IMvxCommand OpenChangeMobileNumberCommand => _openChangeMobileNumberCommand ??= new MvxAsyncCommand(OpenChangeMobileNumber);

        public IMvxCommand OpenChangeEmailCommand => _openChangeEmailCommand ??= new MvxAsyncCommand(OpenChangeEmail);

        /// <summary>
        /// Returns a command that logs out the user and closes this page.
        /// </summary>
        public IMvxAsyncCommand LogoutCommand => _logoutCommand ??= new MvxAsyncCommand(Logout);

        public IMvxAsyncCommand TriggerBackupCommand => _triggerBackupCommand ??= new MvxAsyncCommand(TriggerBackup);

        public IMvxAsyncCommand DeleteAccountCommand => _deleteAccoundCommand ??= new MvxAsyncCommand(DeleteAccount);

        #endregion

        /// <summary>
        /// Culture is the only dependency without a Guard check, because null is valid and means
        /// the current UI culture.
        /// </summary>
        public AccountViewModel(
            IUserAuthenticationService authenticationService,
            IBackupService backupService,
            IDynamicStorageManager<PersistableLoginData> loginDataStorage,
            IMvxExtendedNavigationService navigationService,
            ILogger logger,
            IUserDialogs userDialogs,
            IMvxLanguageBinder languageBinder,
            IMvxMessenger messageBus,
            CultureInfo culture = null)
        {
            Guard.NotNull(authenticationService, nameof(authenticationService));
            Guard.NotNull(backupService, nameof(backupService));
            Guard.NotNull(loginDataStorage, nameof(loginDataStorage));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(messageBus, nameof(messageBus));
            Guard.NotNull(languageBinder, nameof(languageBinder));

            Title = Strings.ViewAccount;
            _authenticationService = authenticationService;
            _backupService = backupService;
            _loginDataStorage = loginDataStorage;
            _navigationService = navigationService;
            _logger = logger;
            _userDialogs = userDialogs;
            _messageBus = messageBus;
            _languageBinder = languageBinder;
            _culture = culture;
            // Stays as the "not set" text when no login data or no stored mobile number exists;
            // this text is also what OpenChangeMobileNumber passes on in that case.
            _mobileNumber = Strings.ErrorNotSet;
        }
        #region implementation

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Collect user account related data...
            LoadUserData().InterceptFailures();
            CheckUserAuthentication().InterceptFailures();
            CheckBackupState().InterceptFailures();

            // Subscribes again on every appearance; each new token replaces the one kept from the
            // previous appearance.
            _logoutFinishedSubscription = _messageBus.Subscribe<LogoutFinishedMessage>(OnLogoutFinished);
        }

        public override void ViewDisappearing()
        {
            // Only drops the token here; the page stops keeping the subscription alive once it is
            // hidden.
            _logoutFinishedSubscription = null;

            base.ViewDisappearing();
        }

        /// <summary>
        /// Runs when a logout completes somewhere else: it marks the user as signed out and closes
        /// the page. Because it is async void, nothing awaits the close.
        /// </summary>
        private async void OnLogoutFinished(LogoutFinishedMessage obj)
        {
            IsUserAuthenticated = false;
            await _navigationService.Close(this).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads user email address from the device storage.
        /// </summary>
        private async Task LoadUserData()
        {
            // Finally ask for login data entry from local storage.
            var loginDataCollection = await _loginDataStorage.GetAsync().ConfigureAwait(false);
            // With no stored login data, UserEmail keeps its previous value and MobileNumber keeps
            // its initial text.
            if (loginDataCollection.Any())
            {
                // Update uuser view data...
                PersistableLoginData loginData = loginDataCollection.First();
                UserEmail = loginData.LoginName;
                if (!string.IsNullOrEmpty(loginData.MobileNumber))
                {
                    try
                    {
                        PhoneNumberUtil instance = Mvx.IoCProvider.Resolve<PhoneNumberUtil>();
                        // Parsing with a null default region only works when the number is stored
                        // in international form with a leading plus and country code; any other
                        // form throws and is handled by the catch below.
                        PhoneNumber number = instance.Parse(loginData.MobileNumber, null);
                        // NATIONAL format removes the country code and uses the national prefix
                        // and digit grouping of the number's own region.
                        MobileNumber = instance.Format(number, PhoneNumberFormat.NATIONAL);
                    }
                    catch (Exception)
                    {
                        // When parsing fails, the stored string is shown exactly as saved rather
                        // than showing nothing.
                        MobileNumber = loginData.MobileNumber;
                    }
                }
            }
        }

        private async Task CheckUserAuthentication()
        {
            var isLoggedIn = await _authenticationService.IsLoggedIn().ConfigureAwait(false);
            IsUserAuthenticated = isLoggedIn;
        }

        private async Task CheckBackupState()
        {
            try
            {
                // Awaited before the remote query, so any exception it throws skips the rest of
                // the update and leaves the backup fields unchanged.
                await _backupService.CheckMultipleLogin().ConfigureAwait(false);

                IRemoteBackupState remote = await _backupService.FetchRemoteBackupState().ConfigureAwait(false);

                // Date and device are only updated when the remote state has both a device id and
                // a creation time; in any other case the previously shown values stay.
                if (remote.DeviceId != null && remote.CreatedAt != null)
                {
                    // CreatedAt is converted from its stored offset to the device's local time
                    // before formatting, which is what BackupDateTime's summary refers to.
                    DateTime dateTime = remote.CreatedAt.Value.LocalDateTime;
                    // Joins the culture's short date pattern and short time pattern with a single
                    // space, both formatted with Culture.
                    BackupDateTime = DateFormat(dateTime, Format.ShortDatePattern) + " " + DateFormat(dateTime, Format.ShortTimePattern);
                    BackupDevice = remote.DeviceName;
                }

                BackupState = TextForBackupState(remote.State);
            }
            catch (UnauthorizedAccessException)
            {
                // A missing or rejected login shows this fixed, untranslated text instead of a
                // backup state; other exceptions are not caught here.
                BackupState = "No login";
            }
        }

        private string TextForBackupState(Backup.BackupState state) =>
            state switch
            {
                Backup.BackupState.Absent => Strings.BackupStateAbsent,
                Backup.BackupState.Archaic => Strings.BackupStateArchaic,
                Backup.BackupState.Current => Strings.BackupStateCurrent,
                Backup.BackupState.DifferentDevice => Strings.BackupStateDifferentDevice,
                Backup.BackupState.RemoteOnly => Strings.BackupStateRemoteOnly,
                _ => Strings.BackupStateUnknown
            };

        private string TextForBackupOperationResult(OperationResult result) =>
            result.State switch
            {
                OperationResultState.Updated => Strings.BackupOperationresultUpdated,
                OperationResultState.SkippedCurrent => Strings.BackupOperationresultSkippedcurrent,
                OperationResultState.SkippedDifferentDevice => _languageBinder.GetText("backup_operationresult_skippeddifferentdevice", result.RemoteOrigin.DeviceName),
                _ => Strings.BackupOperationresultUnavailable
            };

        /// <summary>
        /// logs out the user
        /// </summary>
        private async Task Logout()
        {
            // Clears the token before the interactive logout, so this method does its own
            // follow-up below: it refreshes IsUserAuthenticated and then closes the page.
            _logoutFinishedSubscription = null;
            await Mvx.IoCProvider.IoCConstruct<InteractiveLogout>().ExecuteAsync().ConfigureAwait(false);

            await CheckUserAuthentication().ConfigureAwait(false);
            await _navigationService.Close(this).ConfigureAwait(false);
        }

        /// <summary>
        /// logs out the user and deletes the account
        /// </summary>
        private async Task DeleteAccount()
        {
            // The account-changing actions in this class all start with the same two steps: the
            // multiple-login check, then a fresh login check. If the user is not logged in, the
            // method just returns without any feedback.
            await _backupService.CheckMultipleLogin().ConfigureAwait(false);

            bool isLoggedIn = await _authenticationService.IsLoggedIn().ConfigureAwait(false);
            if (isLoggedIn)
            {
                InteractiveAccountDeletion command = CommandFactory.Default.Create<InteractiveAccountDeletion>();

                try
                {
                    await command.ExecuteAsync().ConfigureAwait(false);

                    // Success refreshes the login state and closes the page. A wrong email and any
                    // result not listed each show a toast. A user cancel ends quietly without a
                    // message.
                    switch (command.DeleteAccountResult)
                    {
                        case DeleteAccountResult.Success:

                            await CheckUserAuthentication().ConfigureAwait(false);
                            await _navigationService.Close(this).ConfigureAwait(false);

                            break;
                        case DeleteAccountResult.WrongEmailFailure:
                            _userDialogs.Toast(Strings.DeleteAccountWrongEmail);
                            break;
                        case DeleteAccountResult.DeletionCanceled:
                            break;
                        default:
                            _userDialogs.Toast(Strings.DeleteAccountFailure);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the deletion flow is turned into a user-facing message and
                    // shown as a toast instead of being passed to the command.
                    _userDialogs.Toast(UserfacingExceptions.Message(ex));
                }
            }
        }

        private async Task TriggerBackup()
        {
            // The busy flag lets the view block or indicate the running backup; the finally block
            // clears it on success and on failure alike.
            BackupIsBusy = true;
            try
            {
                OperationResult result = await _backupService.PerformBackup().ConfigureAwait(false);
                _userDialogs.Toast(TextForBackupOperationResult(result));
                // Reloads the remote state after the result toast so that date, device and state
                // show the new backup.
                await CheckBackupState().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to trigger a backup operation: {ex}");
                // A failed backup is logged with the full exception, and the user sees a modal
                // alert rather than a toast; the alert is awaited before the busy flag is cleared.
                await _userDialogs.AlertAsync(Strings.BackupPerformFailedMessage, Strings.BackupPerformFailedTitle, Strings.CommonConfirm).ConfigureAwait(false);
            }
            finally
            {
                BackupIsBusy = false;
            }
        }

        private async Task OpenChangePassword()
        {
            await _backupService.CheckMultipleLogin().ConfigureAwait(false);

            bool isLoggedIn = await _authenticationService.IsLoggedIn().ConfigureAwait(false);
            if (isLoggedIn)
            {
                await _navigationService.Navigate<ChangePasswordViewModel>().ConfigureAwait(false);
            }
        }

        private async Task OpenChangeMobileNumber()
        {
            await _backupService.CheckMultipleLogin().ConfigureAwait(false);

            bool isLoggedIn = await _authenticationService.IsLoggedIn().ConfigureAwait(false);
            if (isLoggedIn)
            {
                // Passes the number as currently shown, which may be the nationally formatted
                // number, the raw stored string or the "not set" text.
                await _navigationService.Navigate<ChangeMobileNumberViewModel, string>(_mobileNumber).ConfigureAwait(false);
            }
        }

        private async Task OpenChangeEmail()
        {
            await _backupService.CheckMultipleLogin().ConfigureAwait(false);

            bool isLoggedIn = await _authenticationService.IsLoggedIn().ConfigureAwait(false);
            if (isLoggedIn)
            {
                // Passes the currently shown login name to the next page as its starting value.
                await _navigationService.Navigate<ChangeEmailAddressViewModel, string>(_userEmail).ConfigureAwait(false);
            }
        }

        private string DateFormat(DateTime value, string format) => value.ToString(format, Culture);
        #endregion
    }
}
