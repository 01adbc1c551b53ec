/*
 * Tells whether a device, an id or a code is a mock, and builds mock devices, or a device id, from
 * a code or id for a MockingDeviceExplorer.
 */
using System;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
	public interface IDeviceMocker
	{
		bool IsMock(IDevice device);
		bool IsMock(Guid deviceId);
		bool IsMockTokenCode(string code);

		IDevice CreateDevice(MockingDeviceExplorer deviceExplorer, Guid deviceId);
		IDevice CreateDeviceFromTokenCode(MockingDeviceExplorer deviceExplorer, string code);
		Guid CreateDeviceIdFromTokenCode(string code);
	}
}
