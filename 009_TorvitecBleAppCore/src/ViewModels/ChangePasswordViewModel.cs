/*
 * Lets the user change their password. The old and new password entries and a repeated-password
 * field are checked first, then the authentication service is called and the outcome is raised
 * through ChangeCallFinishedInteraction. The repeated password is compared with the new entry's
 * Value, and its error text doubles as the switch that turns on live re-validation while the user
 * types. On success the page raises the success message and then closes itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ChangePasswordViewModel : PageViewModel
    {
        private IMvxAsyncCommand _changePasswordCommand;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IUserAuthenticationService _authenticationService;
        private string _repeatedPassword;
        private string _repeatedPasswordError;
        private bool _busy;
        private readonly MvxInteraction<string> _changeCallFinishedInteraction = new
          MvxInteraction<string>();
        private readonly NameEntryViewModel<Password> _oldPasswordEntry = new
          NameEntryViewModel<Password>();
        private readonly NameEntryViewModel<Password> _newPasswordEntry = new
          NameEntryViewModel<Password>();

        public ChangePasswordViewModel(
          IMvxExtendedNavigationService navigationService,
          IUserAuthenticationService authenticationService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(authenticationService, nameof(authenticationService));
            this._navigationService = navigationService;
            this._authenticationService = authenticationService;
            this.Title = Strings.ViewChangePassword;
        }

        public IMvxAsyncCommand ChangePasswordCommand
        {
            get
            {
                IMvxAsyncCommand changePasswordCommand;
                // Created on first access and cached, so the binding always gets the same command.
                if ((changePasswordCommand = this._changePasswordCommand) == null) changePasswordCommand = this._changePasswordCommand = new MvxAsyncCommand(new Func<Task>(this.ChangePassword));
                return changePasswordCommand;
            }
        }

        public IMvxInteraction<string> ChangeCallFinishedInteraction => _changeCallFinishedInteraction;

        public NameEntryViewModel<Password> OldPasswordEntry => this._oldPasswordEntry;

        public NameEntryViewModel<Password> NewPasswordEntry => this._newPasswordEntry;

        public string RepeatedPassword
        {
            get => this._repeatedPassword;
            set
            {
                this.SetProperty<string>(ref this._repeatedPassword, value, nameof(RepeatedPassword));
                // Re-checks on each change only after a mismatch error has been shown, so no error
                // appears before the first submit.
                if (this.RepeatedPasswordError != null)
                    this.ValidateRepeatedPassword();
            }
        }

        public string RepeatedPasswordError
        {
            get => this._repeatedPasswordError;
            set => this.SetProperty<string>(ref this._repeatedPasswordError, value, nameof(RepeatedPasswordError));
        }

        public bool Busy
        {
            get => this._busy;
            set => this.SetProperty<bool>(ref this._busy, value, nameof(Busy));
        }

        private async Task ChangePassword()
        {
            // The non-short-circuit & runs all three checks every time, so RepeatedPasswordError
            // is updated even when an earlier entry is invalid; with && the later checks would be
            // skipped.
            if(this.OldPasswordEntry.IsValid() & this.NewPasswordEntry.IsValid() & this.ValidateRepeatedPassword())
            {
                this.Busy = true;
                try
                {
                    ApiResponseCode responseCode = await this._authenticationService.ChangePassword((string)this.OldPasswordEntry.GetResult(), (string)this.NewPasswordEntry.GetResult()).ConfigureAwait(false);
                    this.Busy = false;
                    // Only ChangePasswordSucceeded counts as success; other codes are mapped to a
                    // user message and the page stays open.
                    if(responseCode == ApiResponseCode.ChangePasswordSucceeded)
                    {
                        this.TriggerChangePasswordExecuted(Strings.ChangePasswordSuccess);
                        await this._navigationService.Close(this, new CancellationToken()).ConfigureAwait(false);
                    }
                    else
                        this.TriggerChangePasswordExecuted(ApiCodeMessageProvider.MessageForApiCode(responseCode));
                }
                catch(ApiCallException ex)
                {
                    // Service failures are shown through the same interaction as unsuccessful
                    // response codes.
                    this.Busy = false;
                    this.TriggerChangePasswordExecuted(ex.Message);
                }
            }
        }

        private void TriggerChangePasswordExecuted(string message) => this._changeCallFinishedInteraction.Raise(message);

        private bool ValidateRepeatedPassword()
        {
            // A null repeat or any difference from the new entry's Value, e.g. "abc1" against
            // "abc2", sets the mismatch error and fails validation.
            if(this.RepeatedPassword == null || !this.RepeatedPassword.Equals(this._newPasswordEntry.Value))
            {
                this.RepeatedPasswordError = Strings.PasswordsNotIdenticalError;
                return false;
            }
            // Clearing the error also stops the live re-check in the RepeatedPassword setter.
            this.RepeatedPasswordError = null;
            return true;
        }
    }
}
