using System;
using SAL.BlueConnect.API.Devices;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models.AppLinks;

namespace Torvitec.BleApp.Core.Commands
{
    /// <summary>
    /// A request to trigger a channel from outside the appliance list (widget, shortcut or app
    /// link): the list triggers it once the appliance connects, if that is soon enough after
    /// <see cref="ExecutionTime"/>.
    /// </summary>
    public class ExecuteChannel : IAppLinkPayload
    {
        public ExecuteChannel(Guid applianceDeviceId, DeviceAction channelAction, ChannelExecutionSource channelExecutionSource)
        {
            ApplianceDeviceId = applianceDeviceId;
            ChannelAction = channelAction;
            ChannelExecutionSource = channelExecutionSource;
            ExecutionTime = DateTime.Now;
        }

        public Guid ApplianceDeviceId { get; }

        public DeviceAction ChannelAction { get; }

        public ChannelExecutionSource ChannelExecutionSource { get; }

        public DateTime ExecutionTime { get; }

        public override string ToString() => $"channel {ChannelAction} of appliance {ApplianceDeviceId} from {ChannelExecutionSource}";
    }
}
