/*
 * Makes a mock device fail sequence events for chosen menu numbers. Such calls raise a device
 * error event at once and a sequence state change one second later. Calls for any other menu
 * number go to the wrapped device.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.BlueControlEvent;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;

public class FailsSomeSequenceEventsDecoration : MockDecoration
{
	private readonly IList<byte> _failingMenuNumbers;

	public override event EventHandler<IBlueControlDeviceError> OnBlueControlDeviceErrorEvent;

	public override event EventHandler<SequenceEventState> OnBlueControlSequenceEventStateChanged;

	public FailsSomeSequenceEventsDecoration(IMockDevice device, params byte[] menuNumbers)
		: base(device)
	{
		Guard.NotNull(device, "device");
		Guard.ItemsNotNull(menuNumbers, "menuNumbers");
		// When wrapping a BaseMockDevice, this decoration becomes its BluetoothService, so the
		// device refers to the wrapper instead of itself.
		if (device is BaseMockDevice baseMockDevice)
		{
			baseMockDevice.BluetoothService = this;
		}
		_failingMenuNumbers = menuNumbers;
	}

	public override void ExecuteSequenceEvent(byte menuNumber, short menuValue, Action<IBluetoothService, SequenceEventState> sequenceEventState = null, Action<DeviceCommand, ErrorReport> errorOccurred = null)
	{
		if (_failingMenuNumbers.Contains(menuNumber))
		{
			// The failing path never calls the sequenceEventState or errorOccurred callbacks.
			// Results arrive only through the two overridden events.
			BlueControlDeviceErrorEventArgs blueControlDeviceErrorEventArgs = new BlueControlDeviceErrorEventArgs(13, 37);
			this.OnBlueControlDeviceErrorEvent?.Invoke(this, blueControlDeviceErrorEventArgs);
			new DelayedExecution(TimeSpan.FromSeconds(1.0)).Execute(delegate
			{
				SequenceEventState failedState = (SequenceEventState)1;
				this.OnBlueControlSequenceEventStateChanged?.Invoke(this, failedState);
			});
		}
		else
		{
			base.ExecuteSequenceEvent(menuNumber, menuValue, sequenceEventState, errorOccurred);
		}
	}
}
