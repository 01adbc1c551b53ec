/*
 * Wraps a mock device so that sequence events for chosen menu numbers fail. For those numbers
 * ExecuteSequenceEvent raises the device-error event instead of running, while every other number
 * passes to the base implementation. The set of failing numbers is fixed at construction.
 */
using System;
using System.Collections.Generic;

using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.BlueControlEvent;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class FailsSomeSequenceEventsMockDevice<T> : BaseDelegateDevice<T>
        where T : class, IDevice, IBluetoothService, IMockDevice
    {
        private readonly IList<byte> _failingMenuNumbers;

        public FailsSomeSequenceEventsMockDevice(T device, params byte[] menuNumbers) : base(device)
        {
            Guard.NotNull(device, nameof(device));
            Guard.ItemsNotNull(menuNumbers, nameof(menuNumbers));

            // When the wrapped device is a BaseMockDevice, its BluetoothService is pointed back at
            // this wrapper.
            if (device is BaseMockDevice instance)
            {
                instance.BluetoothService = this;
            }

            _failingMenuNumbers = menuNumbers;
        }

        #region Events (1)

        public override event EventHandler<IBlueControlDeviceError> OnBlueControlDeviceErrorEvent;

        #endregion Events

        #region Methods (1)

        // Public Methods (1) 

        public override void ExecuteSequenceEvent(
            byte menuNumber,
            short menuValue,
            Action<IBluetoothService, SequenceEventState> sequenceEventState = null,
            Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            // On a match neither sequenceEventState nor errorOccurred is invoked; only subscribers
            // of OnBlueControlDeviceErrorEvent learn of it, and with none attached the call does
            // nothing.
            if (_failingMenuNumbers.Contains(menuNumber))
            {
                var error = new BlueControlDeviceErrorEventArgs(13, 0x25);
                OnBlueControlDeviceErrorEvent?.Invoke(this, error);
            }
            else
            {
                // Pass through to base.
                base.ExecuteSequenceEvent(menuNumber, menuValue, sequenceEventState, errorOccurred);
            }
        }

        #endregion Methods
    }
}
