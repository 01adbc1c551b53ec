/*
 * Opens a device connection through the supplied factory, hands it to the connection-lost dialog
 * for monitoring, and then routes by device state and role. An untaught device goes to
 * commissioning selection for a service user, a taught device goes to service and maintenance, and
 * in every other case the user is alerted and disconnected. The outcome is kept in Result and the
 * open link in Connection, for callers to read after execution. A failure inside the try block is
 * logged as a warning and rethrown as ConnectionFailedException, with a localized message and the
 * original exception as its inner exception.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.App.Core.Input;
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.Commands;
using Torvitec.BlueControl.Core.Commissioning;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.Core;
using MvvmCross.IoC;
using MvvmCross.Logging;
using static Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.Connection
{
    public class ConnectToDeviceAsyncCommand : AsyncCommand<IDeviceConnectionFactory>, IAsyncCommandWithResult<IDeviceConnectionFactory, ConnectToDeviceResult>
    {
        private readonly IMvxIoCProvider _iocProvider;
        private readonly IUserDialogs _userDialogs;
        private readonly IAuthorizationService _authorizationService;
        private readonly IMvxLog _logger;

        /// <summary>
        /// Reset to None at the start of each run, and stays None if an exception escapes before
        /// Navigate returns.
        /// </summary>
        public ConnectToDeviceResult Result { get; private set; }
        /// <summary>
        /// Set as soon as OpenConnectionAsync returns, so it can be non-null even when the run
        /// later fails during navigation.
        /// </summary>
        public IDeviceConnection Connection { get; private set; }

        public ConnectToDeviceAsyncCommand(IMvxIoCProvider iocProvider, IUserDialogs userDialogs, IAuthorizationService authorizationService, IMvxLogProvider logProvider)
        {
            Guard.NotNull(iocProvider, nameof(iocProvider));
            Guard.NotNull(userDialogs, nameof(userDialogs));
            Guard.NotNull(authorizationService, nameof(authorizationService));
            Guard.NotNull(logProvider, nameof(logProvider));

            _iocProvider = iocProvider;
            _userDialogs = userDialogs;
            _authorizationService = authorizationService;
            _logger = logProvider.GetLogFor(this);
        }

        protected override async Task ExecuteAsyncCore(IDeviceConnectionFactory parameter)
        {
            Torvitec.Core.Guard.NotNull(parameter, nameof(parameter));

            Result = ConnectToDeviceResult.None;
            Connection = null;
            try
            {
                Connection = await parameter.OpenConnectionAsync().ConfigureAwait(false);
                // Registers the connection with the connection-lost dialog before any navigation,
                // so Closed events raised while navigating are already observed.
                _iocProvider.Resolve<ConnectionLostViewModel>().Observe(Connection);

                Result = await Navigate().ConfigureAwait(false);
            }
            catch (ErrorException e)
            {
                _logger.Warn($"{e.Error.Code}: {e.Message}");
                throw new ConnectionFailedException(Strings.LanguageBinder.GetText("connect_failed_with_errorcode", e.Error.Code), e);
            }
            catch (InvalidCodeException e)
            {
                _logger.Warn(e.Message);
                throw new ConnectionFailedException(DatacodeScanErrorNoControlCode, e);
            }
            catch (Exception e)
            {
                _logger.Warn(e.Message);
                throw new ConnectionFailedException(ConnectFailedDefault, e);
            }
        }

        /// <summary>
        /// Not taught with the Service role leads to commissioning selection. Taught leads to
        /// service and maintenance whatever the role. Not taught without the Service role alerts,
        /// disconnects and returns NotNavigated.
        /// </summary>
        private async Task<ConnectToDeviceResult> Navigate()
        {
            // Hides any loading indicator before a dialog or a new page can appear.
            _userDialogs.HideLoading();
            bool deviceIsTeached = Connection.ConnectedDevice.IsTeached();
            bool isAuthorizedForService = _authorizationService.CurrentContext.IsGranted(Role.Service);

            if (!deviceIsTeached && isAuthorizedForService)
            {
                return await TryNavigateToInitialCommissioning().ConfigureAwait(false);
            }

            if (deviceIsTeached)
            {
                return await TryNavigateToServiceAndMaintenance().ConfigureAwait(false);
            }

            await DisconnectAndAlertForOperatorAtUnteachedDevice(Connection).ConfigureAwait(false);
            return ConnectToDeviceResult.NotNavigated;
        }

        private async Task<ConnectToDeviceResult> TryNavigateToInitialCommissioning()
        {
            if (await NavigateWithCommand<NavigateToSelectKindOfCommissioningCommand>().ConfigureAwait(false))
            {
                return ConnectToDeviceResult.NavigatedToKindOfCommissioningSelection;
            }
            return ConnectToDeviceResult.NotNavigated;
        }

        private async Task<ConnectToDeviceResult> TryNavigateToServiceAndMaintenance()
        {
            //The navigation to the next viewmodel will be handled in the NavigateCommand
            if (await NavigateWithCommand<NavigateToServiceAndMaintenanceCommand>().ConfigureAwait(false))
            {
                return ConnectToDeviceResult.NavigatedToServiceAndMaintenance;
            }
            return ConnectToDeviceResult.NotNavigated;
        }

        /// <summary>
        /// Task.WhenAll starts the alert and the disconnect together, so the link is closed without
        /// waiting for the user to dismiss the alert. The returned task completes when both have
        /// finished.
        /// </summary>
        private Task DisconnectAndAlertForOperatorAtUnteachedDevice(IDeviceConnection connection)
        {
            return Task.WhenAll(
                _userDialogs.AlertAsync(ConnectOperatorUnteached),
                connection.DisconnectAsync());
        }

        /// <summary>
        /// Creates the navigation command from the default factory and runs it against Connection.
        /// Its bool result tells whether navigation happened, and the callers map false to
        /// NotNavigated.
        /// </summary>
        private Task<bool> NavigateWithCommand<T>()
            where T : class, IAsyncCommandWithResult<IDeviceConnection, bool>
        {
            T navigationCommand = CommandFactory.Default.Create<T>();
            return navigationCommand.ExecuteForResultAsync(Connection);
        }
    }
}
