using System;
using System.Collections.Generic;
using HAL.BluetoothLE.events;

namespace HAL.BluetoothLE
{
    /// <summary>
    /// Ids are Guids. Rssi and ScanRecord are settable, so scan results can refresh them.
    /// </summary>
    public interface IDevice : IDisposable
    {
        event EventHandler<ServiceDiscoveredEventArgs> OnServiceDiscovered;

        /// <summary>
        /// The new signal strength is passed as a plain int.
        /// </summary>
        event EventHandler<int> OnSignalStrengthChanged;

        event EventHandler<byte[]> OnBroadcastDataChanged;

        Guid Id { get; }
        string Name { get; }

        /// <summary>
        /// The most recently acquired RSSI value for the Bluetooth LE Device
        /// </summary>
        int Rssi { get; set; }
        byte[] ScanRecord { get; set; }
        IList<IService> Services { get; }

        /// <summary>
        /// The Bluetooth-platform native representation of the <see cref="Device"/> business
        /// object.
        /// </summary>
        /// <value>Bluetooth-platform native representation of the <see cref="Device"/> business
        /// object.</value>
        object NativeDevice { get; }

        void DiscoverServices();

        void Disconnect();
    }
}
