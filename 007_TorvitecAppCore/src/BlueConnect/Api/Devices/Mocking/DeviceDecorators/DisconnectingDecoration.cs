/*
 * Makes a mock device drop its connection a set time after each successful connect by raising the
 * disconnected event itself, unless the device has already disconnected. The caller's success
 * callback still runs.
 */
using System;
using System.Threading.Tasks;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;

public class DisconnectingDecoration : MockDecoration
{
	private bool _connected;

	public TimeSpan DisconnectDelay { get; set; } = TimeSpan.FromSeconds(15.0);

	public DisconnectingDecoration(IMockDevice device)
		: base(device)
	{
		OnDeviceDisconnected += OnDisconnected;
	}

	public override void Connect(Action<IDevice, DeviceConnectedParameter> connectionSucceeded = null, Action<ErrorReport> errorOccured = null)
	{
		Action<IDevice, DeviceConnectedParameter> onConnected = delegate(IDevice device, DeviceConnectedParameter connectedParameter)
		{
			// The flag is set before scheduling so that the delayed check sees the connection. The
			// disconnected handler clears it, so a disconnect raised earlier cancels the scheduled
			// one.
			_connected = true;
			ScheduleDisconnect();
			connectionSucceeded?.Invoke(device, connectedParameter);
		};
		base.Connect(onConnected, errorOccured);
	}

	private void ScheduleDisconnect()
	{
		Task.Delay(DisconnectDelay).ContinueWith(delegate(Task _)
		{
			if (_connected)
			{
				RaiseDeviceDisconnected();
			}
		}, TaskScheduler.Default);
	}

	private void OnDisconnected(object sender, EventArgs e)
	{
		_connected = false;
	}
}
