/*
 * Makes only the first service-error request of a mock device fail. The device's original callback
 * behaviour is restored for every later request.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;

public class InitiallyFailsRetrievingErrorsDecoration : MockDecoration
{
	private readonly CallbackBehaviour _defaultBehaviour;
	private bool _firstTry = true;

	public InitiallyFailsRetrievingErrorsDecoration(IMockDevice device)
		: base(device)
	{
		Guard.NotNull(device, "device");
		_defaultBehaviour = device.Behaviour;
	}

	public override void GetServiceErrors(Action<IBluetoothService, List<IServiceErrorData>> callback = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
	{
		if (_firstTry)
		{
			Behaviour = CallbackBehaviour.Fail;
		}
		base.GetServiceErrors(callback, errorOccurred);
		// Behaviour is restored only after the base call returns. If the base call throws,
		// Behaviour stays Fail and _firstTry stays true.
		if (_firstTry)
		{
			Behaviour = _defaultBehaviour;
			_firstTry = false;
		}
	}
}
