/*
 * A pipeline stage that always runs and always reports success. It creates the
 * service-and-maintenance navigation command from the default command factory, sets it to open on
 * the Settings category, and executes it on the injected connection. The payload passed to
 * ExecuteAsync is not read.
 */
using System.Threading.Tasks;
using Torvitec.Core;
using Torvitec.BlueControl.Core.Menus;
using Torvitec.BlueControl.Core.Pipelining.Payload;
using Torvitec.BlueControl.Core.Pipelining.Stages;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.BlueControl.Core.Commands;
using Torvitec.App.Core.Input;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Stages
{
    public class ProceedToServiceAndMaintenanceStage : BaseDeviceStage
    {
        private readonly IDeviceConnection _connection;

        public ProceedToServiceAndMaintenanceStage(IMenuLifecycle menuLifecycle, IAsyncDevice device, IDeviceConnection connection)
            : base(menuLifecycle, device)
        {
            Guard.NotNull(connection, nameof(connection));
            _connection = connection;
        }
        
        /// <inheritdoc />
        public override bool NeedsExecute => true;
        
        /// <inheritdoc />
        public override async Task<bool> ExecuteAsync(DevicePayload payload)
        {
            var command = CommandFactory.Default.Create<NavigateToServiceAndMaintenanceCommand>();
            command.InitialScope = ServiceAndMaintenanceCategory.Settings;
            // Any exception from the command propagates. True is returned only after the
            // navigation has completed.
            await command.ExecuteAsync(_connection).ConfigureAwait(false);
            return true;
        }
    }
}
