/*
 * One discovery session, with found and lost events, the devices currently in proximity and lookup
 * by id; DeviceConnectionFactory disposes it to end the session.
 */
using System;
using Torvitec.Core.Collections.ObjectModel;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api
{
	public interface IDeviceDiscoverer : IDisposable
	{
		event EventHandler<DeviceEventArgs> DeviceFound;
		event EventHandler<DeviceEventArgs> DeviceLost;

		ReadOnlyObservableList<IDevice> DevicesInProximity { get; }

		IDevice DeviceInProximityById(Guid deviceId);
	}
}
