/*
 * Shares an authentication key for an appliance by creating a share token, wrapping it in an app
 * link, and passing a localized message to the sharing service. It runs in two guarded phases. If
 * token creation fails, an alert is shown and the command stops. If sharing or persistence fails,
 * a generic alert is shown. SuccessfullyShared is set, and the change and key-shared messages are
 * published, only after sharing and storing the SharedKeyInformation succeed. Errors from both
 * phases are shown as alerts instead of being thrown, so callers should read SuccessfullyShared.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Commands.CommandOptions;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ApiRequests;
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.Sharing;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using MvvmCross.Localization;
using MvvmCross.Plugin.Messenger;
using SAL.BlueConnect.API.Keys;
using SAL.DynamicStorage;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Calendar;

namespace Torvitec.BleApp.Core.Commands
{
    public class ShareKeyAsyncCommand : AsyncCommand<ShareDialogPositionOptions>
    {
        private readonly IDynamicStorageManager<PersistableSharedKeyInformation> _sharedKeyInfoStorage;
        private readonly IKeyExchangeService _keyExchangeService;
        private readonly IAppLinkService _appLinkService;
        private readonly IMvxLanguageBinder _textProvider;
        private readonly IMvxMessenger _messageBus;

        private readonly IUserDialogs _userDialogs;
        private readonly IAppliance _appliance;
        private readonly AuthenticationKey _key;
        private readonly string _keyName;
        private readonly ILogger _logger;
        private readonly ISharingService _sharingService;

        /// <summary>
        /// Optional; stays null unless SetTwoFactorAuthentication is called before execution, and
        /// is passed as is to token creation.
        /// </summary>
        private TwoFactorAuthenticationConfiguration _twoFactorConfiguration;

        public bool SuccessfullyShared
        {
            get;
            private set;
        }

        #region Constructors

        public ShareKeyAsyncCommand(
            IDynamicStorageManager<PersistableSharedKeyInformation> sharedKeyInfoStorage,
            IKeyExchangeService keyExchangeService,
            IAppLinkService appLinkService,
            IMvxLanguageBinder textProvider,
            IMvxMessenger messageBus,
            IUserDialogs userDialogs,
            IAppliance appliance,
            ILogger logger,
            ISharingService sharingService,
            AuthenticationKey key,
            string keyName)
        {
            Guard.NotNull(sharedKeyInfoStorage, nameof(sharedKeyInfoStorage));
            Guard.NotNull(keyExchangeService, nameof(keyExchangeService));
            Guard.NotNull(appLinkService, nameof(appLinkService));
            Guard.NotNull(textProvider, nameof(textProvider));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(appliance, nameof(appliance));
            Guard.NotNull(logger, nameof(logger));
            Guard.NotNull(key, nameof(key));
            Guard.NotNull(keyName, nameof(keyName));
            Guard.NotNull(sharingService, nameof(sharingService));
            Guard.NotNull(messageBus, nameof(messageBus));

            _sharedKeyInfoStorage = sharedKeyInfoStorage;
            _keyExchangeService = keyExchangeService;
            _appLinkService = appLinkService;
            _textProvider = textProvider;
            _userDialogs = userDialogs;
            _appliance = appliance;
            _logger = logger;
            _key = key;
            _keyName = keyName;
            _sharingService = sharingService;
            _messageBus = messageBus;

        }

        #endregion


        public void SetTwoFactorAuthentication(TwoFactorAuthenticationConfiguration twoFactorConfiguration)
        {
            Guard.NotNull(twoFactorConfiguration, nameof(twoFactorConfiguration));

            _twoFactorConfiguration = twoFactorConfiguration;
        }


        protected override async Task ExecuteAsyncCore(ShareDialogPositionOptions parameter)
        {
            // Reset at the start so a repeated execution that fails does not report an earlier
            // success.
            SuccessfullyShared = false;

            _logger.LogTrace($"Creating a share token for appliance {_appliance.DeviceId}");

            KeyInvite invite;

            try
            {
                // Biometric keys have their existing share tokens deleted before a new one is
                // created; other key types keep their tokens.
                if (_key.Type == KeyType.BIOMETRIC_KEY)
                {
                    await _keyExchangeService
                        .DeleteShareTokensForKeyAsync(_appliance, _key)
                            .ConfigureAwait(false);
                }

                string token;

                // A newly constructed CancellationToken can never be canceled, so token creation
                // runs to completion.
                CancellationToken c = new CancellationToken();

                token = await _keyExchangeService
                    .CreateShareTokenForKeyAsync(_appliance, _key, _keyName, c, _twoFactorConfiguration)
                        .ConfigureAwait(false);

                _logger.LogTrace($"Created share token for appliance {_appliance.DeviceId}");

                // The invite is the only value carried from the first phase into the second.
                invite = new KeyInvite(token, _keyName, _appliance.Name.ToString());

            }
            catch (Exception ex)
            {
                _logger.LogTrace($"Failed to create a share token for appliance {_appliance.DeviceId}: {ex}");

                _ = _userDialogs.Alert(
                        message: _textProvider.GetText("key_share_failed_createtoken", UserfacingExceptions.Message(ex)),
                        title: _textProvider.GetText("key_share_failed_title"),
                        okText: null);

                // Returning here skips sharing entirely and leaves SuccessfullyShared false.
                return;
            }

            try
            {

                AppLink link = new AppLink(WellknownAppLinkKind.SharedKey, invite);

                string uriString = _appLinkService.FormatAppLink(link).AbsoluteUri;
                _logger.LogTrace($"Formatted key share uri for key {_keyName} of appliance {_appliance.DeviceId}");

                string msg = _textProvider.GetText("device_share_key_message", _appliance.Name, uriString);

                // The share request is anchored at the caller's rectangle, converted field by
                // field to a MAUI Rect. The parameter must be non-null because it is dereferenced
                // here.
                var message = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareTextRequest
                {
                    Text = msg,
                    PresentationSourceBounds = new Microsoft.Maui.Graphics.Rect(parameter.Rectangle.Location.X, parameter.Rectangle.Location.Y, parameter.Rectangle.Width, parameter.Rectangle.Height)
                };

                _logger.LogTrace($"Sharing message for key {_keyName} of appliance {_appliance.DeviceId}");

                await _sharingService.ShareTextAsync(message)
                                     .ConfigureAwait(false);

                // Recorded only after the share call returns, with a new id, the invite token, the
                // current time, the key id and the appliance id.
                var keyInfo = 
                    new SharedKeyInformation(Guid.NewGuid(), invite.Token, DateTimeReference.Now, _key.Id, _appliance.DeviceId);

                var keyInfoStorageEntry =
                    PersistableSharedKeyInformation.ForInstance(keyInfo);

                // If storing fails, the catch below shows the generic alert and SuccessfullyShared
                // stays false, even though the text was already shared.
                await _sharedKeyInfoStorage
                    .SetAsync(new[] { keyInfoStorageEntry })
                        .ConfigureAwait(false);

                _logger.LogTrace($"Successfully shared key {_keyName} for appliance {_appliance.DeviceId}");

                // Set before publishing, so a failure while publishing still shows the generic
                // alert while SuccessfullyShared remains true.
                SuccessfullyShared = true;

                _messageBus.Publish(new SignificantDataChangeMessage(this, keyInfo));
                _messageBus.Publish(new KeySharedMessage(this, _key));

            }
            catch (Exception ex)
            {
                _logger.LogTrace($"Failed to share key {_keyName} for appliance {_appliance.DeviceId}: {ex}");

                string generalMessage = _textProvider.GetText("key_share_failed_generic");
                // The user sees the generic text with the exception's user-facing message
                // appended.
                string message = UserfacingExceptions.AppendMessage(generalMessage, ex);

                _userDialogs.Alert(
                    message,
                    _textProvider.GetText("key_share_failed_title"));
            }
        }
    }
}
