/*
 * Base view models for screens whose context carries a device connection, giving each a disconnect
 * command. The command is built on first read from the context's connection at that moment.
 * Subclasses can change how it is built by overriding the factory method, and the setter replaces
 * it outright. The non-generic variant fixes the context type to the interface itself.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Input;
using Torvitec.BlueControl.Core.Connection;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.Core;

using MvvmCross.Commands;

namespace Torvitec.BlueControl.Core.ViewModels
{
    public abstract class BaseConnectionAwareViewModel<TContext> : BaseContextAwareViewModel<TContext>, IDisconnectCommandable
        where TContext : class, IConnectionAwareContext
    {
        private IMvxAsyncCommand _disconnectCommand;

        public IMvxAsyncCommand DisconnectCommand
        {
            get
            {
                if ( _disconnectCommand == null )
                {
                    _disconnectCommand = CreateDisconnectCommand();
                }

                return _disconnectCommand;
            }

            set => _disconnectCommand = value;
        }

        /// <summary>
        /// Hands the connection to the default command factory as the DeviceConnection property of
        /// an anonymous object.
        /// </summary>
        protected virtual IMvxAsyncCommand CreateDisconnectCommand() =>
            CommandFactory.Default.Create<DisconnectFromDeviceAsyncCommand>( new { DeviceConnection = Context.Connection } );
    }

    public abstract class BaseConnectionAwareViewModel
        : BaseConnectionAwareViewModel<IConnectionAwareContext>
    {
    }
}
