/*
 * Loads the menu concept that matches a connected device and hands it to a subclass for
 * navigation, reporting success in Result. A run resets Result to true and reads the device's
 * version and identifier under a loading dialog. It then queries the provider for the latest
 * matching concept and calls Navigate. A version parse failure or an unknown concept shows an
 * alert and sets Result to false, and only the unknown concept also disconnects. Other exceptions
 * propagate to the caller.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.Filter;
using Torvitec.BlueControl.Core.Device;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.App.Core.Extensions.Platform.Logging;
using Torvitec.Core;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Exceptions;
using Torvitec.BlueControl.Core.DeviceApi.Data.Exceptions;
using MvvmCross.Commands;
using MvvmCross.Logging;

namespace Torvitec.BlueControl.Core.Commands
{
    public abstract class BaseLoadMenuConceptForDeviceCommand : MvxAsyncCommandBase,
                                                                IAsyncCommandWithResult<IDeviceConnection, bool>
    {
        private readonly IMenuConceptProviderService _menuConceptProvider;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxLog _log;

        /// <summary>
        /// Starts true and is reset to true at the start of every run, so it reflects only the
        /// latest execution.
        /// </summary>
        public bool Result { get; private set; } = true;

        /// <summary>
        /// Passing false to the base constructor disallows concurrent executions of this command.
        /// </summary>
        protected BaseLoadMenuConceptForDeviceCommand(IMenuConceptProviderService menuConceptProvider,
                                                      IUserDialogs userDialogs,
                                                      IMvxLogProvider logProvider)
        : base(false)
        {
            _menuConceptProvider = menuConceptProvider;
            _userDialogs = userDialogs;
            _log = logProvider.GetLogFor(this);
        }

        public bool CanExecute(IDeviceConnection parameter) => CanExecuteImpl(parameter);

        public void Execute(IDeviceConnection parameter) => base.Execute(parameter);

        /// <summary>
        /// The false argument again keeps a second call from running while one is in progress.
        /// </summary>
        public Task ExecuteAsync(IDeviceConnection parameter) => base.ExecuteAsync(parameter, false);

        /// <summary>
        /// A null parameter yields false, because the `is` pattern never matches null.
        /// </summary>
        protected override bool CanExecuteImpl(object parameter) => parameter is IDeviceConnection;

        /// <summary>
        /// Only an IDeviceConnection is accepted; any other non-null type ends in
        /// InvalidOperationException.
        /// </summary>
        protected override Task ExecuteAsyncImpl(object parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));

            if (parameter is IDeviceConnection connection)
                return ExecuteWithConnectionAsync(connection);

            throw new InvalidOperationException("Can't execute with the given parameter of type " + parameter.GetType().FullName);
        }

        private async Task ExecuteWithConnectionAsync(IDeviceConnection connection)
        {
            Guard.NotNull(connection, nameof(connection));
            Result = true;

            try
            {
                MenuConcept menuConcept;
                // The loading dialog is disposed once the concept is loaded, before Navigate runs.
                using (_userDialogs.Loading(Strings.CommonLoading))
                    menuConcept = await LoadMenuConcept(connection.ConnectedDevice).ConfigureAwait(false);

                await Navigate(connection, menuConcept).ConfigureAwait(false);
            }
            catch (ControlVersionParseException)
            {
                await _userDialogs.AlertAsync(Strings.ConnectFailedTitle, Strings.ConnectFailedUnknownVersion).ConfigureAwait(false);
                Result = false;
            }
            catch (UnknownMenuConceptException e)
            {
                _log.Error(e.FullMessage());
                await connection.DisconnectAsync().ConfigureAwait(false);
                await _userDialogs.AlertAsync(Strings.MenuConceptUnknownEngineDescription, Strings.MenuConceptUnknownEngineTitle).ConfigureAwait(false);
                Result = false;
            }
        }

        /// <summary>
        /// Reads the version asynchronously, splits the identifier into control and engine, and
        /// narrows the query by engine, control and version before asking for the latest match.
        /// </summary>
        private async Task<MenuConcept> LoadMenuConcept(IAsyncDevice device)
        {
            var version = await device.GetVersionAsync().ConfigureAwait(false);
            var (control, engine) = device.GetDeviceIdentifier();

            return await _menuConceptProvider.FindLatestAsync(new MenuConceptQuery()
                                                                    .ForEngine(engine)
                                                                    .ForControl(control)
                                                                    .ForControlVersion(version))
                                             .ConfigureAwait(false);
        }

        /// <summary>
        /// Subclasses decide the destination; the two exception types caught above are also handled
        /// when thrown from here.
        /// </summary>
        protected abstract Task Navigate(IDeviceConnection connection, MenuConcept menuConcept);
    }
}
