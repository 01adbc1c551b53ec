/*
 * Creates the device for one mock id from a collection of Token values, bound to the given
 * MockingDeviceExplorer.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Codes;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
	public interface IMockDeviceFactory
	{
		IDevice Create(Guid deviceId, IReadOnlyCollection<Token> tokens, MockingDeviceExplorer deviceExplorer);
	}
}
