/*
 * Extends the default disconnect dialog so that, when there are unsaved modifications, the normal
 * prompt warns about them instead of asking the plain question. The forced-disconnect prompt shown
 * after a failure is inherited unchanged.
 */
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Storage.Restoration;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Connection.Dialogs
{
    public class ModificationAwareDisconnectConfirmDialog : DefaultDisconnectConfirmDialog
    {
        private readonly IModificationIndication _modificationIndication;

        public ModificationAwareDisconnectConfirmDialog(IModificationIndication modificationIndication, IUserDialogs userDialogs)
            : base(userDialogs)
        {
            Guard.NotNull(modificationIndication, nameof(modificationIndication));

            _modificationIndication = modificationIndication;
        }

        protected override ConfirmConfig GetNormalDisconnectConfig()
        {
            // IsModified is read each time the dialog is shown, so the choice reflects the state
            // at that moment.
            return _modificationIndication.IsModified ? GetUncommittedModificationsConfig() : base.GetNormalDisconnectConfig();
        }

        /// <summary>
        /// Keeps the normal title and cancel text but replaces the message and the confirm label.
        /// </summary>
        private ConfirmConfig GetUncommittedModificationsConfig()
        {
            return new ConfirmConfig
            {
                Title = Strings.DisconnectFromDevice,
                Message = Strings.DisconnectFromDeviceUncommittedModificationsMessage,
                OkText = Strings.DisconnectFromDeviceUncommittedModificationsConfirm,
                CancelText = Strings.CommonCancel
            };
        }
    }
}
