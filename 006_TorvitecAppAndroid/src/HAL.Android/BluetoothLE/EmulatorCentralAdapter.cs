/*
 * Stands in for the BLE central where Bluetooth LE is unavailable. A scan only waits the real
 * adapter's ScanTimeout and then raises the timeout event. Every connect attempt fails at once
 * with a connection-not-possible report, and no discovery, connect or disconnect event is raised.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using UTIL.DependencyService;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.BluetoothLE
{
    /// <summary>
    /// The central adapter of a device without Bluetooth LE (e.g. an emulator): a scan finds
    /// nothing and ends after the scan time of the real adapter; no device can be connected.
    /// </summary>
    public class EmulatorCentralAdapter : ICentralAdapter
    {
        private CancellationTokenSource _scan;

        public static void RegisterDependency()
        {
            DependencyService.Register<ICentralAdapter, EmulatorCentralAdapter>(true);
        }

        public event EventHandler<DeviceDiscoveredEventArgs> OnDeviceDiscovered = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceConnected = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceDisconnected = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceFailedToConnect = delegate { };
        public event EventHandler OnScanTimeoutElapsed = delegate { };

        public void StartScanningForDevices(params string[] serviceUuids)
        {
            CancellationTokenSource scan = new CancellationTokenSource();
            // Swapping in the new source cancels the previous scan's timer, so a restart begins
            // the wait again.
            Interlocked.Exchange(ref _scan, scan)?.Cancel();
            Task.Delay(HAL.Android.BluetoothLE.CentralAdapter.ScanTimeout, scan.Token).ContinueWith(t =>
            {
                // CompareExchange clears _scan only if it still holds this scan's source. A timer
                // that completes after a restart or stop therefore raises nothing, and the timeout
                // fires at most once per scan.
                if (Interlocked.CompareExchange(ref _scan, null, scan) == scan)
                    OnScanTimeoutElapsed(this, EventArgs.Empty);
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public void StopScanningForDevices()
        {
            Interlocked.Exchange(ref _scan, null)?.Cancel();
        }

        public void ConnectToDevice(IDevice device)
        {
            // The failure is raised synchronously, inside this call.
            OnDeviceFailedToConnect(this, new DeviceConnectionEventArgs(device,
                new ErrorReport(ErrorCodes.CommunicationError.ConnectionNotPossibleError, "No Bluetooth LE on this device")));
        }

        public void DisconnectDevice(IDevice device)
        {
        }
    }
}
