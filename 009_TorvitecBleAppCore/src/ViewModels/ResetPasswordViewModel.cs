/*
 * Drives a password-reset page: a valid email entry leads to a mobile-number lookup, then a reset
 * request by email or, if the user chooses, by SMS. The outcome text goes to the view through
 * ResetFinishedInteraction, and the page closes only when the reset succeeds. Busy is true while
 * the service calls run.
 */
namespace Torvitec.BleApp.Core.ViewModels;

using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

public class ResetPasswordViewModel : PageViewModel
{
    private readonly IMvxExtendedNavigationService _navigationService;
    private readonly IUserAuthenticationService _authenticationService;
    private readonly IUserDialogs _userDialogs;
    private IMvxAsyncCommand _resetPasswordCommand;
    private bool _busy;
    /// <summary>
    /// Carries the result text of each reset attempt that reaches a response or an ApiCallException
    /// to the view.
    /// </summary>
    private readonly MvxInteraction<string> _resetFinishedInteraction = new MvxInteraction<string>();
    private readonly NameEntryViewModel<Email> _emailEntry = new NameEntryViewModel<Email>();

    public ResetPasswordViewModel(IMvxExtendedNavigationService navigationService, IUserAuthenticationService authenticationService, IUserDialogs userDialogs)
    {
        Guard.NotNull(navigationService, nameof(navigationService));
        Guard.NotNull(authenticationService, nameof(authenticationService));
        Guard.NotNull(userDialogs, nameof(userDialogs));

        _navigationService = navigationService;
        _authenticationService = authenticationService;
        _userDialogs = userDialogs;
        Title = Strings.ViewResetPassword;
	}

    /// <summary>
    /// The command is created on first access and reused; each execution runs ResetPassword.
    /// </summary>
    public IMvxAsyncCommand ResetPasswordCommand => _resetPasswordCommand ??= new MvxAsyncCommand(async () => await ResetPassword());

    public IMvxInteraction<string> ResetFinishedInteraction => _resetFinishedInteraction;

    public NameEntryViewModel<Email> EmailEntry => _emailEntry;

    public bool Busy
    {
        get => _busy;
        set => SetProperty(ref _busy, value);
    }

    /// <summary>
    /// Acr.UserDialogs ConfirmAsync returns true for the OK button, here labelled SMS, and false
    /// for the cancel button, labelled Email.
    /// </summary>
    private async Task<bool> ShouldUseMobileNumber(string mobileNumber)
    {
        return await _userDialogs.ConfirmAsync(
            string.Format(Strings.ResetPassswordChooseOption, mobileNumber),
            Strings.ResetPasswordButton,
            Strings.LabelSms,
            Strings.LabelEmail
        );
    }

    private async Task ResetPassword()
    {
        // An invalid email returns at once, so Busy is not set and no message is raised.
        if (!EmailEntry.IsValid())
        {
            return;
        }

        Busy = true;

        try
        {
            string mobileNumber = await GetMobileNumberAsync().ConfigureAwait(false);

            ApiResponseCode resetResult = ApiResponseCode.NoData;
            string passwordSuccessMessage = Strings.ResetPasswordSuccess;
            // An empty number means none is on record, so the user is not asked and the reset goes
            // by email.
            if (mobileNumber.Equals(string.Empty))
            {
                // no SMS
                resetResult = await _authenticationService.ResetPassword(EmailEntry.GetResult(), false).ConfigureAwait(false);
            }
            else
            {
                // For example, a user who taps SMS gets true here, so the reset requests SMS and
                // the SMS success text is chosen.
                bool shouldUseMobileNumber = await ShouldUseMobileNumber(mobileNumber).ConfigureAwait(false);

                resetResult = await _authenticationService.ResetPassword(EmailEntry.GetResult(), shouldUseMobileNumber).ConfigureAwait(false);

                // select success message
                if (shouldUseMobileNumber)
                {
                    passwordSuccessMessage = Strings.ResetPasswordSmsSuccess;
                }
            }

            Busy = false;

            // Only ResetPasswordSucceeded closes the page. Any other code is turned into text by
            // ApiCodeMessageProvider, and the page stays open.
            if (resetResult == ApiResponseCode.ResetPasswordSucceeded)
            {
                TriggerPasswordResetExecuted(passwordSuccessMessage);

                await _navigationService.Close(this).ConfigureAwait(false);
            }
            else
            {
                TriggerPasswordResetExecuted(ApiCodeMessageProvider.MessageForApiCode(resetResult));
            }
        }
        catch (ApiCallException exception)
        {
            Busy = false;

            TriggerPasswordResetExecuted(exception.Message);
        }
    }

    private async Task<string> GetMobileNumberAsync()
    {
        try
        {
            // The lookup uses the entry's raw Value, while the reset call uses GetResult().
            return await _authenticationService.GetMobilePhoneNumberAsync(EmailEntry.Value).ConfigureAwait(false);
        }
        catch (ApiCallException exception)
        {
            throw exception;
        }
    }

    private void TriggerPasswordResetExecuted(string message)
    {
        _resetFinishedInteraction.Raise(message);
    }
}
