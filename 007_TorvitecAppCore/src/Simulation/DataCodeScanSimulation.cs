using System;
using System.Threading.Tasks;
using Torvitec.App.Core.Models.Scanning.DataCodes;
using Torvitec.App.Core.Services;
using Torvitec.Core;
using MvvmCross.Commands;

namespace Torvitec.App.Core.Simulation
{
    /// <summary>
    /// Provides capabilities for simulating a codes scan.
    /// </summary>
    public class DataCodeScanSimulation
    {
        private readonly IEssentialsDeviceInfoService _deviceInfo;

        public DataCodeScanSimulation(IEssentialsDeviceInfoService deviceInfo)
        {
            Guard.NotNull(deviceInfo, nameof(deviceInfo));

            _deviceInfo = deviceInfo;
        }

        /// <summary>
        /// Simulates the scan result after a specific amount of time.
        /// </summary>
        /// <param name="scanResultCommand">The command to invoke for scanning the result.</param>
        /// <param name="delay">The amount of time that is passed before the result is scanned.</param>
        /// <param name="scanResult">The scan result that is passed to the command.</param>
        public async Task SimulateDelayed(IMvxAsyncCommand<DataCodeScanResult> scanResultCommand, TimeSpan delay, DataCodeScanResult scanResult)
        {
            Guard.NotNull(scanResultCommand, nameof(scanResultCommand));
            Guard.NotNull(scanResult, nameof(scanResult));

            // ConfigureAwait(false) means the command may run on a thread-pool thread, not the
            // caller's context. Task.Delay throws for negative delays other than infinite.
            await Task.Delay(delay).ConfigureAwait(false);
            await Simulate(scanResultCommand, scanResult).ConfigureAwait(false);
        }

        /// <inheritdoc cref="SimulateDelayed(MvvmCross.Commands.IMvxAsyncCommand{Torvitec.App.Core.Models.Scanning.DataCodes.DataCodeScanResult},System.TimeSpan,Torvitec.App.Core.Models.Scanning.DataCodes.DataCodeScanResult)"/>
        public Task SimulateDelayed(IMvxAsyncCommand<DataCodeScanResult> scanResultCommand, DataCodeScanResult scanResult)
        {
            Guard.NotNull(scanResultCommand, nameof(scanResultCommand));
            Guard.NotNull(scanResult, nameof(scanResult));

            // Default delay of one second.
            return SimulateDelayed(scanResultCommand, TimeSpan.FromSeconds(1), scanResult);
        }

        private Task Simulate(IMvxAsyncCommand<DataCodeScanResult> scanResultCommand, DataCodeScanResult scanResult)
        {
            Guard.NotNull(scanResultCommand, nameof(scanResultCommand));
            Guard.NotNull(scanResult, nameof(scanResult));

            // On a hardware device nothing is executed, so the simulation only acts on emulators
            // and simulators. The delay still passes first.
            if (_deviceInfo.IsDevice)
            {
                return Task.CompletedTask;
            }

            return scanResultCommand.ExecuteAsync(scanResult);
        }
    }
}
