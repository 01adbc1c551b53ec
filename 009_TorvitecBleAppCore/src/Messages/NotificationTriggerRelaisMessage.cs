/*
 * Carries an appliance ID and a DeviceAction. Unlike the appliance messages, it holds an ID rather
 * than an IAppliance and checks neither value.
 */
using System;
using Torvitec.App.Core.Messages;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Core.Messages
{
	public class NotificationTriggerRelaisMessage : BaseMessage
	{
		public Guid ApplianceID { get; }

		public DeviceAction ChannelAction { get; }

		public NotificationTriggerRelaisMessage(object sender, Guid applianceID, DeviceAction channelAction) : base(
			sender)
		{
			this.ApplianceID = applianceID;
			this.ChannelAction = channelAction;
		}
	}
}
