/*
 * Disconnects one device connection, optionally after a confirmation dialog, under a loading
 * indicator. It then pops navigation back to the scan-and-connect page and records the outcome in
 * Result. If disconnecting or navigating throws, the error is logged and the user is asked whether
 * to force the disconnect. Yes navigates back without another disconnect attempt; no starts the
 * whole sequence again with a null parameter.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.BlueControl.Core.Connection.Dialogs;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.Core;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using static Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.Connection
{
    public class DisconnectFromDeviceAsyncCommand : AsyncCommand, IAsyncCommandWithResult<DisconnectFromDeviceResult>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IDeviceConnection _connection;
        private readonly IMvxLog _log;
        private IConfirmDisconnectDialog _confirmDialog;

        public DisconnectFromDeviceResult Result { get; private set; }
        public DisconnectFromDeviceAsyncCommand(IMvxNavigationService navigationService, IUserDialogs userDialogs, IDeviceConnection connection, IMvxLogProvider logProvider)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(connection, nameof(connection));
            Guard.NotNull(logProvider, nameof(logProvider));

            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _connection = connection;
            _log = logProvider.GetLogFor(this);
        }

        public IConfirmDisconnectDialog ConfirmDialog
        {
            // Created lazily around the same IUserDialogs, and assigning a dialog replaces this
            // default.
            get => _confirmDialog ?? (_confirmDialog = new DefaultDisconnectConfirmDialog(_userDialogs));
            set => _confirmDialog = value;
        }

        protected override bool CanExecuteImpl(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Passes a Confirmation through unchanged and treats a SelectKindOfCommissioningViewModel
        /// as Confirmation.User. Any other value, null included, does nothing.
        /// </summary>
        public Task ExecuteAsync(object parameter)
        {
            if (parameter is Confirmation)
            {
                return ExecuteAsyncCore((Confirmation)parameter);
            }

            if (parameter is SelectKindOfCommissioningViewModel)
            {
                return ExecuteAsyncCore(Confirmation.User);
            }

            return Task.CompletedTask;
        }

        private async Task ExecuteAsyncCore(Confirmation parameter)
        {
            await ExecuteAsyncImpl(parameter).ConfigureAwait(false);
        }

        protected override async Task ExecuteAsyncImpl(object parameter)
        {
            // A null parameter, as from a plain invocation or from the retry in
            // HandleFailedDisconnectAsync, is treated as Confirmation.User.
            if (parameter == null)
            {
                parameter = Confirmation.User;
            }
            Guard.That(parameter is Confirmation, $"Parameter must be of enum type {nameof(Confirmation)}.");
            Result = DisconnectFromDeviceResult.None;

            // The && short-circuits, so the enum's default value skips the dialog entirely. Any
            // other value shows the dialog, and a false answer cancels.
            bool cancel = (Confirmation)parameter != default(Confirmation) &&
                          await ConfirmDialog
                              .ConfirmAsync(forcedDisconnectAfterFailure: false)
                              .ConfigureAwait(false) == false;
            if (cancel)
            {
                Result = DisconnectFromDeviceResult.Cancelled;
                return;
            }

            try
            {
                // The using block disposes the loading indicator even when an exception leaves it,
                // so the indicator is gone before the failure handling starts.
                using (_userDialogs.Loading(DisconnectFromDeviceProgress))
                {
                    await _connection
                        .DisconnectAsync()
                        .ConfigureAwait(false);

                    // Result is set only after both the disconnect and the navigation succeed; a
                    // failure in either one goes to the catch.
                    await NavigateToConnectViewModelAsync().ConfigureAwait(false);
                    Result = DisconnectFromDeviceResult.SuccessfullyDisconnected;
                }
                return;
            }
            catch (Exception e)
            {
                _log.ErrorException("Disconnect failed", e);
                await HandleFailedDisconnectAsync().ConfigureAwait(false);
            }
        }

        private async Task HandleFailedDisconnectAsync()
        {
            // The same dialog is asked again, this time in forced-after-failure mode.
            bool forceDisconnect = await ConfirmDialog.ConfirmAsync(forcedDisconnectAfterFailure: true).ConfigureAwait(false);

            if (forceDisconnect)
            {
                await NavigateToConnectViewModelAsync().ConfigureAwait(false);
                // No further call is made on the connection; only navigation happens before the
                // result is recorded.
                Result = DisconnectFromDeviceResult.ForcefullyDisconnected;
            }
            else
            {
                // Recurses with null, so the dialog is shown again unless Confirmation.User is the
                // enum default, and the disconnect is retried. The cycle repeats until the
                // disconnect succeeds, is cancelled or is forced, and Result holds the last run's
                // value.
                await ExecuteAsyncImpl(null).ConfigureAwait(false);
            }
        }

        private Task NavigateToConnectViewModelAsync()
        {
            // Pops the navigation stack back to ScanDataCodeAndConnectViewModel, with
            // removeTopOnMatch set to true.
            return _navigationService.PopTo(typeof(ScanDataCodeAndConnectViewModel), removeTopOnMatch: true);
        }
    }
}
