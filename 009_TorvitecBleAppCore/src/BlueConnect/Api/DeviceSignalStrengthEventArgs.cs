using System;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.BleApp.Core.BlueConnect.Api
{
    /// <summary>
    /// The signal strength a device was received with.
    /// </summary>
    public class DeviceSignalStrengthEventArgs : EventArgs
    {
        public DeviceSignalStrengthEventArgs(IDevice device, int signalStrength)
        {
            Device = device;
            SignalStrength = signalStrength;
        }

        public IDevice Device { get; }

        public int SignalStrength { get; }
    }
}
