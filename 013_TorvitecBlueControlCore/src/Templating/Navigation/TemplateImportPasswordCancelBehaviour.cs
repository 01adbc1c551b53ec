/*
 * Closing behaviour for the template import password prompt. It asks the user to confirm the
 * cancel, and only after a confirmation does it complete the pending prompt with a
 * PasswordEntryResult of false and allow the close.
 */
using Acr.UserDialogs;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Navigation;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Templating.Navigation
{
    public class TemplateImportPasswordCancelBehaviour : IClosingBehaviour
    {
        private readonly IUserDialogs _userDialogs;

        public TemplateImportPasswordCancelBehaviour(IUserDialogs userDialogs)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));

            this._userDialogs = userDialogs;
        }

        public async Task<bool> OnClose(TaskCompletionSource<object> completionSource)
        {
            var confirmResult =
                await this._userDialogs.ConfirmAsync(Strings.TemplateImportCancelTitle).ConfigureAwait(false);

            if (confirmResult)
            {
                // The null-conditional call still lets a confirmed close go ahead when no
                // completion source was passed in.
                completionSource?.SetResult(new PasswordEntryResult(false));
            }

            return confirmResult;
        }
    }
}
