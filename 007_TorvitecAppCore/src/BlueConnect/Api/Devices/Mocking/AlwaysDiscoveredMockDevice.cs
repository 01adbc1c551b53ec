/*
 * Wraps a mock device so the MockingDeviceExplorer keeps reporting it as found. The constructor
 * starts a System.Threading.Timer that fires at once and then repeats, each tick calling
 * NotifyDeviceFound with this wrapper. Dispose stops that timer before the base disposal.
 */
using System;
using System.Threading;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class AlwaysDiscoveredMockDevice<T> : BaseDelegateDevice<T>
           where T : class, IDevice, IBluetoothService, IMockDevice
    {
        private readonly Timer _discoveredTimer;
        private readonly MockingDeviceExplorer _deviceExplorer;

        public AlwaysDiscoveredMockDevice(MockingDeviceExplorer deviceExplorer, T device, double intervall = double.MinValue)
            : base(device)
        {
            Guard.NotNull(deviceExplorer, nameof(deviceExplorer));

            _deviceExplorer = deviceExplorer;

            // The timeout is truncated to whole seconds. For example, a 10-second ScanTimeout
            // makes the default period come from Rng.Next(10, 30) seconds.
            var scanTimeoutSeconds = (int)ContinuousScan.ScanTimeout.TotalSeconds;
            var scanTimeoutSecondsMax = scanTimeoutSeconds * 3;
            var randomFoundTimeout = TimeSpan.FromSeconds(Rng.Next(scanTimeoutSeconds, scanTimeoutSecondsMax));

            // double.MinValue means "not given". Any other value replaces the random period and is
            // read as milliseconds, so 500 gives a half-second period.
            if (intervall > double.MinValue)
            {
                randomFoundTimeout = TimeSpan.FromMilliseconds(intervall);
            }

            _discoveredTimer = new Timer(OnDiscovered, null, TimeSpan.Zero, randomFoundTimeout);
        }

        void OnDiscovered(object state)
        {
            _deviceExplorer.NotifyDeviceFound(this);
        }

        protected override void Dispose(bool disposing)
        {
            _discoveredTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
