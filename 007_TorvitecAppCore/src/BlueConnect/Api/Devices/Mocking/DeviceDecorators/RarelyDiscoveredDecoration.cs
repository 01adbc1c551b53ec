/*
 * Wraps a mock device so that a timer reports it to the device explorer as found once every three
 * and a half scan timeouts, which makes it show up only rarely. Disposal stops the timer before
 * the base disposal runs.
 */
using System;
using System.Threading;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators
{
    /// <summary>
    /// This decorator simulates broadcasting a device only every once in a while.
    /// </summary>
    public class RarelyDiscoveredDecoration
        : MockDecoration
    {
        private readonly Timer _discoveredTimer;
        private readonly MockingDeviceExplorer _deviceExplorer;

        public RarelyDiscoveredDecoration(MockingDeviceExplorer deviceExplorer, IMockDevice device) : base(device)
        {
            Guard.NotNull(deviceExplorer, nameof(deviceExplorer));
            _deviceExplorer = deviceExplorer;

            // The int cast truncates to whole seconds, so a 10-second timeout gives 35 seconds.
            var timerPeriod = TimeSpan.FromSeconds((int) (ContinuousScan.ScanTimeout.TotalSeconds * 3.5));
            // The first report comes after one full period, not at construction.
            _discoveredTimer = new Timer(OnDiscovered, null, timerPeriod, timerPeriod);
        }

        private void OnDiscovered(object state)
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
