/*
 * Extends a menu working context with the device connection, the device, a disconnect operation,
 * and the start of a following procedure for one menu number and short value.
 */
using System.Threading;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.ManualControl;

namespace Torvitec.BlueControl.Core.Contexts
{
    public interface IConnectionAwareContext : IMenuWorkingContext
    {
        IDeviceConnection Connection { get; }

        IAsyncDevice Device { get; }

        Task Disconnect();

        /// <summary>
        /// Cancellation is optional, and the default token never cancels.
        /// </summary>
        Task<IFollowingProcedure> StartFollowingProcedureAsync(
            MenuNumber menuNumber, short value, CancellationToken cancellationToken = default(CancellationToken));
    }
}
