/*
 * Logs the user out as a command. When the service reports a backup failure, it asks for
 * confirmation before forcing the logout, and any other logout result ends the command without a
 * dialog.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Commands;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Services.UserInteraction
{
    public class InteractiveLogout : AsyncCommand
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IUserAuthenticationService _authenticationService;

        public InteractiveLogout(IUserAuthenticationService authenticationService, IUserDialogs userDialogs)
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
            // ConfigureAwait(true) resumes on the captured context, so the confirmation dialog
            // that may follow is opened from the caller's context.
            var logoutResult = await _authenticationService.Logout().ConfigureAwait(true);
            if (logoutResult == LogoutResult.BackupFailure)
            {
                var logoutPromptConfig = new ExtendedConfirmConfig
                {
                    Title = Strings.BackupFailedLogoutTitle,
                    Message = Strings.BackupFailedLogoutMessage,
                    OkText = Strings.BackupFailedLogoutOk,
                    CancelText = Strings.CommonCancel,
                    OkIsDestructive = true
                };

                // Declining the confirmation skips ForceLogout, and nothing else is done.
                if (await _userDialogs.ConfirmAsync(logoutPromptConfig))
                {
                    await _authenticationService.ForceLogout().ConfigureAwait(true);
                }
            }
        }
    }
}
