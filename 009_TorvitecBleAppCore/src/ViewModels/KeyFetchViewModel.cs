/*
 * Drives the fetch of a shared key. Prepare pulls the key invite out of the app link, Initialize
 * runs the first fetch, and the fetch and resend commands run it again. Each fetch either learns
 * that the key is password-secured and shows a hint, or imports the payload and replaces this
 * screen with the key invite screen. Failures are mapped to a message and flags from the HTTP
 * status that the exchange service reports through a callback. One cancellation source, set by
 * Cancel, is shared by every fetch.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// Opened by a shared key link: fetches the key stored under the link's share token (asking for
    /// its password when a second factor secures it), imports it and hands it to the key invite
    /// screen to be named.
    /// </summary>
    public class KeyFetchViewModel : PageViewModel<AppLinkParameter>, IHasCancelCommand
    {
        private readonly IKeyExchangeService _keyExchangeService;
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly ILogger _logger;
        /// <summary>
        /// Never reset, so fetches started after Cancel get an already cancelled token.
        /// </summary>
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        private KeyInvite _invite;
        private bool _busy;
        private bool _connectionFailed;
        private bool _alreadyFetched;
        private string _failureMessage;
        private bool _keyPasswordProtected;
        private string _password;
        private string _passwordIncorrectMessage;
        private string _passwordHint;

        private IMvxAsyncCommand _fetchKeyAsyncCommand;
        private IMvxAsyncCommand _resendPasswordAsyncCommand;
        private IMvxAsyncCommand _cancelCommand;

        public KeyFetchViewModel(IKeyExchangeService keyExchangeService, IMvxExtendedNavigationService navigationService, ILogger logger)
        {
            Guard.NotNull(keyExchangeService, nameof(keyExchangeService));
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(logger, nameof(logger));

            _keyExchangeService = keyExchangeService;
            _navigationService = navigationService;
            _logger = logger;

            Title = Strings.KeyimportTitle;
        }

        public bool Busy { get => _busy; private set => SetProperty(ref _busy, value); }

        public bool ConnectionFailed { get => _connectionFailed; private set => SetProperty(ref _connectionFailed, value); }

        public bool AlreadyFetched { get => _alreadyFetched; private set => SetProperty(ref _alreadyFetched, value); }

        public string FailureMessage
        {
            get => _failureMessage;
            private set
            {
                // Failed depends on FailureMessage, so bindings are told only when the message
                // really changed.
                if (SetProperty(ref _failureMessage, value))
                {
                    RaisePropertyChanged(() => Failed);
                }
            }
        }

        public bool Failed => !string.IsNullOrEmpty(FailureMessage);

        public bool KeyPasswordProtected { get => _keyPasswordProtected; private set => SetProperty(ref _keyPasswordProtected, value); }

        public string Password { get => _password; set => SetProperty(ref _password, value); }

        public string PasswordIncorrectMessage { get => _passwordIncorrectMessage; private set => SetProperty(ref _passwordIncorrectMessage, value); }

        public string PasswordHint { get => _passwordHint; private set => SetProperty(ref _passwordHint, value); }

        /// <summary>
        /// A normal fetch, which sends the typed password once the key is known to be secured.
        /// </summary>
        public IMvxAsyncCommand FetchKeyAsyncCommand => _fetchKeyAsyncCommand ??= new MvxAsyncCommand(() => FetchKeyAsync(force: false));

        /// <summary>
        /// Asks the server to send the password of a secured key again.
        /// </summary>
        public IMvxAsyncCommand ResendPasswordAsyncCommand => _resendPasswordAsyncCommand ??= new MvxAsyncCommand(() => FetchKeyAsync(force: true));

        public IMvxAsyncCommand CancelCommand => _cancelCommand ??= new MvxAsyncCommand(Cancel);

        ICommand IHasCancelCommand.CancelCommand => CancelCommand;

        public override void Prepare(AppLinkParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));
            base.Prepare(parameter);

            _invite = parameter.AppLink.Payload as KeyInvite
                      ?? throw new ArgumentException($"The app link {parameter.AppLink} carries no key invite", nameof(parameter));
        }

        public override async Task Initialize()
        {
            await base.Initialize().ConfigureAwait(false);
            await FetchKeyAsync(force: false).ConfigureAwait(false);
        }

        /// <summary>
        /// All flags and messages are cleared first, so a retry starts without the previous
        /// failure; force goes to the service unchanged and also keeps the password back.
        /// </summary>
        private async Task FetchKeyAsync(bool force)
        {
            Busy = true;
            ConnectionFailed = false;
            FailureMessage = null;
            PasswordIncorrectMessage = null;
            // Filled by the service callback; it stays null if no status was reported, which sends
            // ShowFailure to its default branch.
            HttpStatusCode? statusCode = null;

            try
            {
                // The password is sent only once the server asked for it.
                var password = KeyPasswordProtected && !force ? Password : null;
                // Example: after the first fetch set KeyPasswordProtected, a normal fetch sends
                // Password, while a resend (force true) sends null.
                var container = await _keyExchangeService.FetchKeyForShareTokenAsync(_invite.Token, password, force, _cancellation.Token, code => statusCode = code)
                                                         .ConfigureAwait(false);

                // Cancel has already closed the screen, so the result is dropped without
                // importing.
                if (_cancellation.IsCancellationRequested)
                {
                    return;
                }

                // The server wants the password first; the screen stays open with a hint naming
                // the contact, and the next normal fetch sends Password.
                if (container.HasKeyPasswordSecuredResponse)
                {
                    KeyPasswordProtected = true;
                    PasswordHint = string.Format(Strings.KeyimportKeySecuredHint, container.KeyPasswordSecuredResponse.Contact);
                    return;
                }

                var importedKey = await _keyExchangeService.ImportKeyAsync(container.KeyChainExchangePayload, _cancellation.Token).ConfigureAwait(false);
                var payload = container.KeyChainExchangePayload;
                // Names from the payload win; the invite's names fill in when the payload has
                // none.
                var parameter = new KeyImportParameter(importedKey, _invite.Token,
                    payload.ApplianceName?.ToString() ?? _invite.ApplianceName,
                    payload.KeyName?.ToString() ?? _invite.KeyName);

                // This screen is closed before navigating, so the key invite screen replaces it.
                await _navigationService.Close(this).ConfigureAwait(false);
                await _navigationService.Navigate<KeyInviteViewModel, KeyImportParameter>(parameter).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any exception, cancellation included, ends here and is shown through whatever
                // status code was captured so far.
                _logger.LogWarning($"Failed to fetch the key for a share token: {ex}");
                ShowFailure(statusCode);
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Maps the captured status to what the screen shows. Locked marks the key as already
        /// fetched. 401 and 403 mean a wrong password and leave FailureMessage empty, so Failed
        /// stays false. Any unlisted or missing status counts as a connection failure.
        /// </summary>
        private void ShowFailure(HttpStatusCode? statusCode)
        {
            switch (statusCode)
            {
                case ApiHttpStatusCode.Locked:
                    AlreadyFetched = true;
                    // On a secured key, Locked gets the secured-key wording; otherwise it shares
                    // its text with a timeout.
                    FailureMessage = KeyPasswordProtected ? Strings.KeyimportKeySecuredHintAlreadyFetched : Strings.KeyimportFailedLocked;
                    break;
                case ApiHttpStatusCode.Timedout:
                    FailureMessage = Strings.KeyimportFailedLocked;
                    break;
                case ApiHttpStatusCode.AlreadyReported:
                    FailureMessage = Strings.KeyimportFailedPasswordAlreadySend;
                    break;
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    PasswordIncorrectMessage = Strings.InvalidPasswordError;
                    break;
                case HttpStatusCode.NotFound:
                    FailureMessage = Strings.KeyimportFailedNoKeyOnServer;
                    break;
                case HttpStatusCode.InternalServerError:
                    FailureMessage = Strings.KeyimportFailedInternalServerError;
                    break;
                default:
                    ConnectionFailed = true;
                    FailureMessage = Strings.KeyimportFailedFetch;
                    break;
            }
        }

        /// <summary>
        /// Cancelling first lets a fetch still waiting on the server drop its result at its next
        /// check.
        /// </summary>
        private Task Cancel()
        {
            _cancellation.Cancel();
            return _navigationService.Close(this);
        }
    }
}
