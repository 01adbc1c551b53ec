/*
 * Menu working context bound to a live device connection. The constructor requires the connection
 * to be already connected. The context then exposes the connected device, disposes the connection
 * after its own base disposal, and starts following procedures against the device.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.ManualControl;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.Core;
using Torvitec.Core.Threading;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Contexts
{
    public abstract class BaseDeviceConnectionContext 
        : BaseMenuWorkingContext, IConnectionAwareContext
    {
        public IDeviceConnection Connection { get; }
        /// <summary>
        /// Read through the connection on each access, so it always reflects the device the
        /// connection currently reports.
        /// </summary>
        public IAsyncDevice Device => Connection.ConnectedDevice;
        protected IMvxLogProvider LogProvider { get; }

        protected BaseDeviceConnectionContext(IMvxNavigationService navigationService, IDeviceConnection connection, 
            IMenuLifecycle lifecycle, IEnumerable<MenuBaseViewModel> menusEnumerable, 
            IMvxLogProvider logProvider, IMvxIoCProvider ioCProvider) 
            : base(navigationService, lifecycle, menusEnumerable, ioCProvider)
        {
            Guard.NotNull(connection, nameof(connection));
            // A connection that is not yet connected is rejected with an ArgumentException naming
            // the concrete context type.
            Guard.That<System.ArgumentException>(connection.IsConnected, $"{GetType().Name} requires a connected device connection", nameof(connection));
            Guard.NotNull(logProvider, nameof(logProvider));
            
            Connection  = connection;
            LogProvider = logProvider;
        }

        protected override async Task DisposeAsync(bool disposing)
        {
            await base.DisposeAsync(disposing).ConfigureAwait(false);
            // Base disposal is awaited first, so the connection is still open while the base
            // teardown runs.
            await Connection.DisposeAsync().ConfigureAwait(false);
        }

        public Task Disconnect() => Connection.DisconnectAsync();

        /// <summary>
        /// A new procedure is created for each call and returned only after StartAsync completes. A
        /// failed or cancelled start propagates out of the await, and no procedure is returned.
        /// </summary>
        public async Task<IFollowingProcedure> StartFollowingProcedureAsync(MenuNumber menuNumber, short value, CancellationToken cancellationToken = default)
        {
            var process = new FollowingProcedure(Device, LogProvider);
            await process.StartAsync(menuNumber, value, cancellationToken).ConfigureAwait(false);
            return process;
        }
    }
}
