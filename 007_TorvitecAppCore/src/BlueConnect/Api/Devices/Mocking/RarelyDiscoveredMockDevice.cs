/*
 * Wraps a mock device and reports it to a MockingDeviceExplorer on a repeating timer rather than
 * on every scan. The timer starts in the constructor and is disposed with the wrapper, which ends
 * the reports.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;

using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using System;
using System.Threading;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class RarelyDiscoveredMockDevice<T> : BaseDelegateDevice<T>
        where T : class, IDevice, IBluetoothService, IMockDevice
    {
        #region Fields (2)

        private readonly Timer _discoveredTimer;
        private readonly MockingDeviceExplorer _deviceExplorer;

        #endregion Fields

        #region Constructors (1)

        public RarelyDiscoveredMockDevice(MockingDeviceExplorer deviceExplorer, T device) : base(device)
        {
            Guard.NotNull(deviceExplorer, nameof(deviceExplorer));

            _deviceExplorer = deviceExplorer;

            // The period is 3.5 scan timeouts truncated to whole seconds: a 10 second timeout
            // gives 35 seconds, while a 3 second one gives 10.5, cut to 10.
            var interval = TimeSpan.FromSeconds((int)(ContinuousScan.ScanTimeout.TotalSeconds * 3.5));
            _discoveredTimer = new Timer(OnDiscovered, null, interval, interval);
        }

        #endregion Constructors

        #region Methods (2)

        // Private Methods (1) 

        private void OnDiscovered(object state)
        {
            // Runs on a thread-pool thread; the wrapper itself, not the wrapped device, is
            // reported.
            _deviceExplorer.NotifyDeviceFound(this);
        }

        protected override void Dispose(bool disposing)
        {
            _discoveredTimer.Dispose();

            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
