/*
 * Asks the user to confirm a disconnect from a device and returns their choice. It shows either
 * the normal disconnect prompt or the one offered after a failed disconnect. Both configurations
 * are virtual, so derived dialogs can change the texts for either case.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Connection.Dialogs
{
    public class DefaultDisconnectConfirmDialog : IConfirmDisconnectDialog
    {
        private readonly IUserDialogs _userDialogs;

        public DefaultDisconnectConfirmDialog(IUserDialogs userDialogs)
        {
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _userDialogs = userDialogs;
        }

        /// <summary>
        /// The task yields true when the user presses OK, which means forcing the disconnect in the
        /// failure case and disconnecting in the normal case.
        /// </summary>
        public Task<Boolean> ConfirmAsync(Boolean forcedDisconnectAfterFailure)
        {
            ConfirmConfig config = forcedDisconnectAfterFailure
                                 ? GetForcedDisconnectConfig()
                                 : GetNormalDisconnectConfig();

            return _userDialogs.ConfirmAsync(config);
        }

        /// <summary>
        /// Cancel is labelled Retry here, so a false result corresponds to the user choosing to
        /// retry.
        /// </summary>
        protected virtual ConfirmConfig GetForcedDisconnectConfig()
        {
            return new ConfirmConfig
            {
                Title = Strings.DisconnectFromDeviceFailedTitle,
                Message = Strings.DisconnectFromDeviceFailedMessage,
                OkText = Strings.CommonForceDisconnect,
                CancelText = Strings.CommonRetry
            };
        }

        protected virtual ConfirmConfig GetNormalDisconnectConfig()
        {
            return new ConfirmConfig
            {
                Title = Strings.DisconnectFromDevice,
                Message = Strings.DisconnectFromDeviceConfirm,
                OkText = Strings.CommonDisconnect,
                CancelText = Strings.CommonCancel
            };
        }
    }
}
