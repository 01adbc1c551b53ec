/*
 * Feeds a fixed simulated QR code string into a scan-result command after a delay, only on
 * emulators and simulators. On a real device it does nothing.
 */
using Torvitec.App.Core.Services;
using Torvitec.Core;
using MvvmCross.Commands;
using System;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.Simulation
{
    public class QRCodeScanSimulation
    {
        private readonly IEssentialsDeviceInfoService _deviceInfo;

        public QRCodeScanSimulation(IEssentialsDeviceInfoService deviceInfo)
        {
            Guard.NotNull(deviceInfo, nameof(deviceInfo));
            _deviceInfo = deviceInfo;
        }

        /// <summary>
        /// The null check on the command runs only after the delay, so a null command fails after
        /// the wait.
        /// </summary>
        public async Task SimulateDelayed(IMvxAsyncCommand<string> scanResultCommand, TimeSpan delay)
        {
            await Task.Delay(delay).ConfigureAwait(false);
            await Simulate(scanResultCommand).ConfigureAwait(false);
        }

        public Task SimulateDelayed(IMvxAsyncCommand<string> scanResultCommand)
        {
            // Default delay is one second.
            return SimulateDelayed(scanResultCommand, TimeSpan.FromSeconds(1));
        }

        private Task Simulate(IMvxAsyncCommand<string> scanResultCommand)
        {
            Guard.NotNull(scanResultCommand, nameof(scanResultCommand));

            // IsDevice true means physical hardware, where a completed task is returned and the
            // command never runs.
            if (_deviceInfo.IsDevice)
            {
                return Task.CompletedTask;
            }

            return scanResultCommand.ExecuteAsync(SimulationData.QRCodeContentSilentDrive2);
        }
    }
}
