/*
 * Runs account deletion as a command: it prompts the user to type the signed-in login name and
 * deletes the account only when the user confirms and the typed text matches. The outcome is left
 * in DeleteAccountResult for the caller to read after execution.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Commands;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Services.UserInteraction
{
    public class InteractiveAccountDeletion : AsyncCommand
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IUserAuthenticationService _authenticationService;

        public DeleteAccountResult DeleteAccountResult { get; private set; }

        public InteractiveAccountDeletion(IUserAuthenticationService authenticationService, IUserDialogs userDialogs)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(authenticationService, nameof(authenticationService));

            _userDialogs = userDialogs;
            _authenticationService = authenticationService;
        }

        protected override bool CanExecuteImpl(object parameter)
        {
            return true;
        }

        protected override async Task ExecuteAsyncImpl(object parameter)
        {
            var email = await _authenticationService.LoginName().ConfigureAwait(false);
            var promptConfig = new PromptConfig
            {
                Title = Strings.DeleteAccount,
                Message = Strings.DeleteAccountMessage,
                CancelText = Strings.CommonCancel,
                OkText = Strings.DeleteAccount,
                Placeholder = Strings.HintEmail
            };
            var result = await _userDialogs.PromptAsync(promptConfig).ConfigureAwait(false);

            if (result.Text != email && result.Ok)
            {
                DeleteAccountResult = DeleteAccountResult.WrongEmailFailure;
            }
            else if (!result.Ok)
            {
                DeleteAccountResult = DeleteAccountResult.DeletionCanceled;
            }
            else
            {
                // Only this branch calls the deletion service, and its result becomes the property
                // value as returned.
                var deleteResult = await _authenticationService.DeleteAccount().ConfigureAwait(false);
                DeleteAccountResult = deleteResult;
            }
        }
    }
}
