/*
 * Logs a user in from an e-mail and a password entry and reports failures as text through an
 * interaction the view subscribes to. Login first validates both entries. It then calls the
 * authentication service while Busy is set. It closes the page on success and otherwise raises a
 * message for the response code or the exception. The other commands open registration, password
 * reset or an account-help onboarding. Registration closes this page when it reports a successful
 * sign-up.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelResults;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.HelpDesk;
using Torvitec.BleApp.Core.Views;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// Login to the user account; closes once logged in. A refused login is reported through
    /// <see cref="ErrorOccurredInteraction"/>.
    /// </summary>
    public class LoginViewModel : PageViewModel
    {
        private readonly IUserAuthenticationService _authenticationService;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IUserHelpService _userHelpService;

        /// <summary>
        /// Raised with a ready-to-show message; the view subscribes to it through
        /// ErrorOccurredInteraction.
        /// </summary>
        private readonly MvxInteraction<string> _errorOccurredInteraction = new MvxInteraction<string>();
        /// <summary>
        /// The two entries hold the typed text and their own error messages; their results are
        /// built only after both pass validation.
        /// </summary>
        private readonly NameEntryViewModel<Email> _emailEntry = new NameEntryViewModel<Email>();
        private readonly NameEntryViewModel<Password> _passwordEntry = new NameEntryViewModel<Password>();

        private IMvxAsyncCommand _loginCommand;
        private IMvxAsyncCommand _openRegistrationCommand;
        private IMvxAsyncCommand _openResetPasswordCommand;
        private IMvxAsyncCommand _showOnboardingCommand;
        private bool _busy;

        public LoginViewModel(IUserAuthenticationService authenticationService, IMvxExtendedNavigationService navigationService, IUserHelpService userHelpService)
        {
            Guard.NotNull(authenticationService, nameof(authenticationService));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(userHelpService, nameof(userHelpService));

            _authenticationService = authenticationService;
            _navigationService = navigationService;
            _userHelpService = userHelpService;

            Title = Strings.ViewLogin;
        }

        public NameEntryViewModel<Email> EmailEntry => _emailEntry;

        public NameEntryViewModel<Password> PasswordEntry => _passwordEntry;

        public IMvxInteraction<string> ErrorOccurredInteraction => _errorOccurredInteraction;

        public bool Busy
        {
            get => _busy;
            set => SetProperty(ref _busy, value);
        }

        /// <summary>
        /// Each command is created on first access and then reused, so bindings keep getting the
        /// same instance.
        /// </summary>
        public IMvxAsyncCommand LoginCommand => _loginCommand ??= new MvxAsyncCommand(Login);

        public IMvxAsyncCommand OpenRegistrationCommand => _openRegistrationCommand ??= new MvxAsyncCommand(OpenRegistration);

        public IMvxAsyncCommand OpenResetPasswordCommand => _openResetPasswordCommand ??= new MvxAsyncCommand(() => _navigationService.Navigate<ResetPasswordViewModel>());

        public IMvxAsyncCommand ShowOnboardingCommand => _showOnboardingCommand ??= new MvxAsyncCommand(ShowOnboarding);

        private async Task Login()
        {
            // Both entries are validated, so each shows its own error.
            if (!(EmailEntry.IsValid() & PasswordEntry.IsValid()))
            {
                return;
            }

            Busy = true;
            try
            {
                // A refused login comes back as a response code; only a failing call lands in the
                // ApiCallException handler below.
                var responseCode = await _authenticationService.Login(EmailEntry.GetResult(), PasswordEntry.GetResult()).ConfigureAwait(false);
                // Cleared before navigating or raising an error, so the busy indicator is gone
                // when the message shows; the finally block covers the exception path.
                Busy = false;

                if (responseCode == ApiResponseCode.LoginSucceeded)
                {
                    await _navigationService.Close(this).ConfigureAwait(false);
                }
                else
                {
                    // When the code has no message of its own, the generic login error is shown
                    // instead.
                    var message = ApiCodeMessageProvider.MessageForApiCode(responseCode);
                    _errorOccurredInteraction.Raise(string.IsNullOrEmpty(message) ? Strings.ErrorLogin : message);
                }
            }
            catch (ApiCallException ex)
            {
                _errorOccurredInteraction.Raise(UserfacingExceptions.Message(ex));
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// A successful registration logs the user in, so this page closes with it.
        /// </summary>
        private async Task OpenRegistration()
        {
            var result = new RegistrationViewModelResultParameter();
            // Subscribed before navigating, so the registration result reaches this handler; true
            // closes the login page as well.
            result.ViewModelResultEvent += async (sender, registered) =>
            {
                if (registered)
                {
                    await _navigationService.Close(this).ConfigureAwait(false);
                }
            };

            await _navigationService.Navigate<RegistrationViewModel, RegistrationViewModelResultParameter>(result).ConfigureAwait(false);
        }

        private async Task ShowOnboarding()
        {
            // The help pages are built before navigating, so the onboarding opens with its full
            // item list.
            var onboardingItems = await _userHelpService.CreateAccountHelpInformationAsync().ConfigureAwait(false);

            var parameter = new OnboardingViewModelParameter(
                Strings.OnboardingHelpdeskAccountInformationMainTitle,
                new ObservableCollection<OnboardingItemViewModel>(onboardingItems),
                Strings.CommonNext,
                Strings.CommonPrevious,
                Strings.CommonCancel,
                Colors.TorvitecOrange,
                Colors.TorvitecBlue);

            await _navigationService.Navigate<OnboardingViewModel, OnboardingViewModelParameter>(parameter).ConfigureAwait(false);
        }
    }
}
