/*
 * Drives a page for changing the account email address, with the current address passed in as the
 * navigation parameter. ChangeEmailAddressCommand validates three entry view models plus a
 * cross-field check on the two email fields. It then calls the authentication service with the new
 * address and the password. The outcome always comes back to the view as a message through
 * ChangeCallFinishedInteraction, and on success the page also closes. Busy is raised for the
 * duration of the service call.
 */
using System.Threading.Tasks;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.App.Core;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.WebApi;
using MvvmCross.Commands;
using MvvmCross.Exceptions;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AmplitudeLibrary;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ChangeEmailAddressViewModel : PageViewModel<string>
    {
        private const int _defaultRegionCode = 49;

        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IUserAuthenticationService _authenticationService;

        /// <summary>
        /// Carries the text shown after each attempt, whether it succeeded or failed.
        /// </summary>
        private readonly MvxInteraction<string> _changeCallFinishedInteraction = new MvxInteraction<string>();

        private readonly NameEntryViewModel<Email> _newEmailEntry = new NameEntryViewModel<Email>();

        private readonly NameEntryViewModel<Email> _repeatedNewEmailEntry = new NameEntryViewModel<Email>();

        private readonly NameEntryViewModel<Password> _passwordEntry = new NameEntryViewModel<Password>();

        /// <summary>
        /// True only while the authentication service call is in flight.
        /// </summary>
        private bool _busy;

        private string? _email;
        private string? _newEmailAddressError;
        private string? _repeatedNewEmailAddress;
        private string? _repeatedNewEmailAddressError;
        private string? _passwordError;

        private IMvxAsyncCommand? _changeEmailAdressCommand;

        public ChangeEmailAddressViewModel(IMvxExtendedNavigationService navigationService, IUserAuthenticationService authenticationService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(authenticationService, nameof(authenticationService));

            _navigationService = navigationService;
            _authenticationService = authenticationService;

            Title = Strings.ChangeEmailAddress;
        }

        public IMvxAsyncCommand ChangeEmailAddressCommand => _changeEmailAdressCommand ??= new MvxAsyncCommand(ChangeEmailAdress);

        public IMvxInteraction<string> ChangeCallFinishedInteraction => _changeCallFinishedInteraction;

        public NameEntryViewModel<Email> NewEmailEntry => _newEmailEntry;

        public NameEntryViewModel<Email> RepeatedNewEmailEntry => _repeatedNewEmailEntry;

        public NameEntryViewModel<Password> PasswordEntry => _passwordEntry;

        public bool Busy
        {
            get => _busy;
            set => SetProperty(ref _busy, value);
        }

        public string? Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string? RepeatedNewEmailAddress
        {
            get => _repeatedNewEmailAddress;
            // Validation does not run while typing at first. Once a mismatch error has been shown,
            // each edit re-validates, so the error clears as soon as the two addresses match.
            set
            {
                SetProperty(ref _repeatedNewEmailAddress, value);
                if (RepeatedNewEmailAddressError != null)
                {
                    ValidateRepeatedNewEmailAddress();
                }
            }
        }

        public string? RepeatedNewEmailAddressError
        {
            get => _repeatedNewEmailAddressError;
            set => SetProperty(ref _repeatedNewEmailAddressError, value);
        }

        public string? NewEmailAddressError
        {
            get => _newEmailAddressError;
            set => SetProperty(ref _newEmailAddressError, value);
        }

        /// <summary>
        /// The parameter becomes Email, which ValidateRepeatedNewEmailAddress compares the new
        /// address against.
        /// </summary>
        public override void Prepare(string parameter)
        {
            base.Prepare(parameter);

            Email = parameter;
        }

        private async Task ChangeEmailAdress()
        {
            // Non-short-circuit & makes every validator run, so all fields show their errors at
            // once. With &&, the first failure would hide the rest.
            bool validationResult = _newEmailEntry.IsValid() & _repeatedNewEmailEntry.IsValid() & ValidateRepeatedNewEmailAddress() & _passwordEntry.IsValid();
            if (validationResult)
            {
                Busy = true;
                try
                {
                    // The entry results are read only after every validation above has passed.
                    var result = await _authenticationService.UpdateEmailAdress((string)_newEmailEntry.GetResult()!, (string)_passwordEntry.GetResult()!).ConfigureAwait(false);
                    // Busy is cleared before branching, so the message and the navigation happen
                    // with the indicator already off.
                    Busy = false;
                    if (result == ApiResponseCode.ChangeEmailSuccess)
                    {
                        TriggerChangeEmailAddressExecuted(Strings.ChangeEmailSuccess);
                        await _navigationService.Close(this).ConfigureAwait(false);
                    }
                    else
                    {
                        // Any code other than success is turned into user-facing text and the page
                        // stays open.
                        TriggerChangeEmailAddressExecuted(ApiCodeMessageProvider.MessageForApiCode(result));
                    }
                }
                catch (ApiCallException e)
                {
                    Busy = false;
                    TriggerChangeEmailAddressExecuted(e.Message);
                }
                catch (InvalidMobileNumberWithoutCountryException e)
                {
                    Busy = false;
                    TriggerChangeEmailAddressExecuted(e.Message);
                }
                catch (System.Exception)
                {
                    Busy = false;
                    TriggerChangeEmailAddressExecuted(Strings.ErrorChangePassword);
                }
            }
            else if (NewEmailEntry.HasErrorMessage == false && RepeatedNewEmailEntry.HasErrorMessage == false)
            {
                TriggerChangeEmailAddressExecuted(Strings.ErrorChangePassword);
            }
        }

        /// <summary>
        /// The identical-to-current check runs first. For example, if the current address and the
        /// new one are both a@x, NewEmailAddressError is set and the repeat field is not checked at
        /// all. Otherwise the repeated address must equal the new one. Both errors are cleared only
        /// when every check passes, so an error from an earlier failure stays until then.
        /// </summary>
        private bool ValidateRepeatedNewEmailAddress()
        {
            if (Email.Equals(_newEmailEntry.Value))
            {
                NewEmailAddressError = Strings.ChangeEmailAddressOldNewIdentical;
                return false;
            }
            if (RepeatedNewEmailAddress == null || RepeatedNewEmailAddress.Equals(_newEmailEntry.Value) == false)
            {
                RepeatedNewEmailAddressError = Strings.EmailNotIdenticalError;
                return false;
            }
            RepeatedNewEmailAddressError = null;
            NewEmailAddressError = null;
            return true;
        }

        /// <summary>
        /// Single point through which every outcome message reaches the view.
        /// </summary>
        private void TriggerChangeEmailAddressExecuted(string message)
        {
            _changeCallFinishedInteraction.Raise(message);
        }
    }
}
