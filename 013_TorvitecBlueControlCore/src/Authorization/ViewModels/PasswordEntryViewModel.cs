/*
 * Backs a password page that opens with parameters and closes with a PasswordEntryResult. Prepare
 * stores the parameters and copies the remember-password option. The authorization command hashes
 * the entered text, asks for the service role with that hash and grants the role on the current
 * authorization context. It can then store the hash in settings, and it completes the close source
 * with success. A wrong password is reported through ErrorMessage and an interaction instead, and
 * the back command either closes at once or lets a custom closing behaviour decide.
 */
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Navigation;
using Torvitec.BlueControl.Core.Settings;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BlueControl.Core.Authorization.ViewModels
{
   public class PasswordEntryViewModel : PageViewModel<PasswordEntryViewModelParams, PasswordEntryResult>
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly ISettingsService _settingsService;
        private readonly IPasswordAuthorizationService _passwordAuthorizationService;
        private readonly IMvxNavigationService _navigationService;
        private IMvxAsyncCommand _authorizationCommand;
        private IMvxAsyncCommand _closeCommand;
        /// <summary>
        /// Raised with the wrong-password text, so the view can react in addition to binding
        /// ErrorMessage.
        /// </summary>
        private readonly MvxInteraction<string> _errorOccurredInteraction = new MvxInteraction<string>();
        private bool _canRememberPassword = true;
        /// <summary>
        /// Null until Prepare runs; OnBackPressed treats that like having no custom behaviour and
        /// closes directly.
        /// </summary>
        private PasswordEntryViewModelParams _passwordEntryViewModelParams;
        private string _errorMessage;
        private bool _busy;

        public PasswordEntryViewModel(
            IAuthorizationService authorizationService, 
            ISettingsService settingsService, 
            IPasswordAuthorizationService passwordAuthorizationService,
            IMvxNavigationService navigationService)
        {
            Guard.NotNull(authorizationService, nameof(authorizationService));
            Guard.NotNull(settingsService, nameof(settingsService));
            Guard.NotNull(passwordAuthorizationService, nameof(passwordAuthorizationService));
            Guard.NotNull(navigationService, nameof(navigationService));

            _authorizationService = authorizationService;
            _settingsService = settingsService;
            _passwordAuthorizationService = passwordAuthorizationService;
            _navigationService = navigationService;

            Title = Strings.Enrollment;
            Caption = Strings.EnrollmentAsServiceCaption;
        }
 
        public override void Prepare(PasswordEntryViewModelParams parameter)
        {
            // A null parameter is rejected before anything is stored or base.Prepare runs.
            Guard.NotNull(parameter, nameof(parameter));

            _passwordEntryViewModelParams = parameter;

            CanRememberPassword = parameter.CanRememberPassword;

            base.Prepare(parameter);
        } 

        /// <summary>
        /// Created on first access and reused afterwards, so every binding gets the same command
        /// instance.
        /// </summary>
        public IMvxAsyncCommand AuthorizationCommand => _authorizationCommand
            ?? (_authorizationCommand = new MvxAsyncCommand(Authorize));

        public IMvxAsyncCommand OnBackPressedCommand => _closeCommand ?? (_closeCommand = new MvxAsyncCommand(OnBackPressed));

        public IMvxInteraction<string> ErrorOccurredInteraction => _errorOccurredInteraction;

        public string ToolbarTitle => string.Empty;

        private string _password;
        public string PasswordEntry
        {
            get => _password;
            set
            {
                // Clearing the error before storing the value hides a stale wrong-password message
                // on any edit, even when the new value equals the old one.
                ErrorMessage = string.Empty;
                SetProperty(ref _password, value);
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // HasErrorMessage is computed from the field, so its change is raised by hand, and
                // only when the message really changed.
                if (SetProperty(ref _errorMessage, value))
                    RaisePropertyChanged(() => HasErrorMessage);
            }
        }

        public bool HasErrorMessage => !string.IsNullOrEmpty(_errorMessage);

        public bool CanRememberPassword
        {
            get => _canRememberPassword;
            set => SetProperty(ref _canRememberPassword, value);
        }

        public bool RememberPassword { get; set; }

        public bool Busy { get => _busy; set => SetProperty(ref _busy, value); }

        private void SetResult(bool success)
        {
            // TrySetResult does not throw on a source that is already completed, and the
            // null-conditional skips a missing completion source.
            CloseCompletionSource?.TrySetResult(new PasswordEntryResult(success));
        }

        private async Task Authorize()
        {
            // Busy stays set for the whole attempt and is reset in finally. Only
            // WrongPasswordException is caught; any other exception from hashing, granting or
            // saving propagates out of this method and leaves the page open.
            Busy = true;

            try
            {
                var hashedPassword = _passwordAuthorizationService.HashWithSalt(PasswordEntry);

                // The salted hash, not the raw entry, is passed as the password. The same hash is
                // what gets remembered, so a later renewal from settings hands in the identical
                // value.
                var role = _passwordAuthorizationService.TryGrantServiceRole(hashedPassword);

                await _authorizationService.CurrentContext.Grant(role)
                    .ConfigureAwait(false);

                // This is reached only after the role lookup and Grant succeeded, so a wrong
                // password never overwrites a stored hash.
                if (RememberPassword)
                {
                    _settingsService.ServicePasswordHash = hashedPassword;
                }

                SetResult(true);
            }
            catch (WrongPasswordException)
            {
                ErrorMessage = Strings.WrongPassword;

                _errorOccurredInteraction.Raise(Strings.WrongPassword);
            }
            finally
            {
                Busy = false;
            }
        }

        private async Task OnBackPressed()
        {
            // With no parameters or no custom behaviour, the page closes at once. Otherwise the
            // behaviour receives the close source, and the flag it returns decides whether the
            // page closes.
            var behaviour = _passwordEntryViewModelParams?.CustomClosingBehaviour;
            var shouldClose = behaviour == null;

            if (!shouldClose)
            {
                shouldClose = await behaviour.OnClose(CloseCompletionSource)
                    .ConfigureAwait(false);
            }

            if (shouldClose)
            {
                await _navigationService.Close(this)
                    .ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Immutable input for the password page; a null closing behaviour means the back command
    /// closes the page directly.
    /// </summary>
    public class PasswordEntryViewModelParams
    {
        public IClosingBehaviour CustomClosingBehaviour { get; }

        public bool CanRememberPassword { get; }

        public PasswordEntryViewModelParams(IClosingBehaviour customClosingBehaviour, bool canRememberPassword)
        {
            CustomClosingBehaviour = customClosingBehaviour;
            CanRememberPassword = canRememberPassword;
        }
    }
}
