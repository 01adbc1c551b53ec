/*
 * Watches device connections and, when one closes without user action, shows a reconnect dialog
 * after running any registered pre-show handlers. The dialog view model receives the disconnect
 * event through Prepare and offers two commands. Reconnect retries through the event and closes
 * the dialog on success, while Disconnect runs DisconnectFromDeviceAsyncCommand and, once the
 * device is disconnected, stops watching that connection and closes. The _isVisible flag is set
 * when the view is created or shown and cleared when it disappears; while it is set, a further
 * close event does not open the dialog again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Input;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Extensions;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using static Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.Connection
{
    public class ConnectionLostViewModel : BaseContextAwareViewModel<IConnectionAwareContext>, IMvxViewModel<DeviceDisconnectedEventArgs>, IHasCancelCommand
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Both commands are created lazily on first access and then reused.
        /// </summary>
        private IMvxAsyncCommand _reconnectCommand;
        private IMvxAsyncCommand _disconnectCommand;
        private bool _isBusy;
        private bool _isVisible;
        private DeviceDisconnectedEventArgs _disconnectEvent;
        /// <summary>
        /// Handlers are awaited in subscription order before the dialog is navigated to. Duplicates
        /// are allowed, and List.Remove drops only the first matching entry.
        /// </summary>
        private readonly IList<Func<DeviceDisconnectedEventArgs, Task>> _beforeShowingDialogHandler = new List<Func<DeviceDisconnectedEventArgs, Task>>();

        public ConnectionLostViewModel(IMvxNavigationService navigationService, IUserDialogs userDialogs)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(userDialogs, nameof(userDialogs));

            _navigationService = navigationService;
            _userDialogs = userDialogs;
        }

        public IMvxAsyncCommand ReconnectCommand
            => _reconnectCommand ?? (_reconnectCommand = new MvxAsyncCommand(Reconnect));

        public IMvxAsyncCommand DisconnectCommand
            => _disconnectCommand ?? (_disconnectCommand = new MvxAsyncCommand(Disconnect));

        // Should always use end key, beacuse user should not be able 
        // to close the dialog other than using the reconnect and close buttons.
        ICommand IHasCancelCommand.CancelCommand => null;

        public bool IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }

        public void Observe(IDeviceConnection connection)
        {
            Guard.NotNull(connection, nameof(connection));
            // Each call adds one subscription, and each StopObserving call removes one.
            connection.Closed += OnDeviceConnectionClosed;
        }

        public void StopObserving(IDeviceConnection connection)
        {
            Guard.NotNull(connection, nameof(connection));
            connection.Closed -= OnDeviceConnectionClosed;
        }

        public void Prepare(DeviceDisconnectedEventArgs parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));
            // Holds the event so that Reconnect and Disconnect act on the connection that was
            // lost.
            _disconnectEvent = parameter;
        }

        public override void ViewCreated()
        {
            _isVisible = true;
            base.ViewCreated();
        }

        public override void ViewDisappearing()
        {
            _isVisible = false;
            base.ViewDisappearing();
        }

        public void SubscribeDisconnectHandler(Func<DeviceDisconnectedEventArgs, Task> handler)
        {
            _beforeShowingDialogHandler.Add(handler);
        }

        public void UnsubscribeDisconnectHandler(Func<DeviceDisconnectedEventArgs, Task> handler)
        {
            _beforeShowingDialogHandler.Remove(handler);
        }

        /// <summary>
        /// A false result from ReconnectAsync and any thrown exception both show the same generic
        /// alert and leave the dialog open. IsBusy is cleared in finally either way.
        /// </summary>
        private async Task Reconnect()
        {
            IsBusy = true;
            try
            {
                if (await _disconnectEvent.ReconnectAsync().ConfigureAwait(false))
                {
                    await _navigationService.Close(this).ConfigureAwait(false);
                }
                else
                {
                    await OnReconnectFailure(ReconnectFailureGenericMessage).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                await OnReconnectFailure(ReconnectFailureGenericMessage).ConfigureAwait(false);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task Disconnect()
        {
            // Returns at once when no event is held, for instance after a successful Disconnect
            // has cleared it.
            if (_disconnectEvent == null) return;
            IsBusy = true;
            try
            {
                var command = CommandFactory.Default.Create<DisconnectFromDeviceAsyncCommand, IDeviceConnection>(_disconnectEvent.Connection);
                // Goes through the AsyncCommand base type with null, because the command's own
                // ExecuteAsync(object) returns immediately for a null parameter.
                await ((AsyncCommand)command).ExecuteAsync(null).ConfigureAwait(false);

                // A Cancelled or None result leaves the dialog open and the connection still
                // observed.
                if (command.Result == DisconnectFromDeviceResult.SuccessfullyDisconnected ||
                    command.Result == DisconnectFromDeviceResult.ForcefullyDisconnected)
                {
                    StopObserving(_disconnectEvent.Connection);
                    // Cleared so that a repeated tap on Disconnect returns early at the null
                    // check.
                    _disconnectEvent = null;
                    await _navigationService.Close(this).ConfigureAwait(false);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private Task OnReconnectFailure(string message)
        {
            return _userDialogs.AlertAsync(message, ReconnectFailureTitle);
        }

        private void OnDeviceConnectionClosed(object sender, DeviceDisconnectedEventArgs e)
        {
            //use explicit disconnection with navigation to the devices page
            if (e.UserInteraction)
            {
                StopObserving(e.Connection);
                return;
            }
            // If the dialog is already showing, a further close event is ignored.
            if (_isVisible)
            {
                return;
            }

            // The event handler cannot await, so the task is not awaited and its failures are
            // passed to InterceptFailures.
            ShowAsync(e)
                .InterceptFailures();
        }

        private async Task ShowAsync(DeviceDisconnectedEventArgs args)
        {
            _userDialogs.HideLoading();
            // Iterates over a copy so a handler may subscribe or unsubscribe while the loop runs
            // without invalidating the list's enumerator.
            IList<Func<DeviceDisconnectedEventArgs, Task>> handlers = new List<Func<DeviceDisconnectedEventArgs, Task>>(_beforeShowingDialogHandler);
            foreach (Func<DeviceDisconnectedEventArgs, Task> handler in handlers)
            {
                await handler(args).ConfigureAwait(false);
            }

            await _navigationService.Navigate(this, args).ConfigureAwait(false);
            // Set after navigation returns, as well as in ViewCreated.
            _isVisible = true;
        }
    }
}
