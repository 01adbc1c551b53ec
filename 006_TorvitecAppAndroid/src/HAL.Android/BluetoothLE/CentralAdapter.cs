/*
 * Wraps Android's BLE scanner and GATT connect behind the HAL central interface. Scan results
 * arrive through the nested Callback, which hands them to Found. Found keeps one Device per MAC
 * address for the adapter's lifetime, plus a per-scan set of reported addresses. As a result, a
 * device is announced once per scan, and its later advertisements only update it. Each scan arms a
 * delayed stop under its own cancellation source, which a restart or a stop cancels. Device
 * objects call Connected, Disconnected and FailedToConnect to raise the connection events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using Java.Util;
using UTIL.DependencyService;
using UTIL.StateReportHandling;

namespace HAL.Android.BluetoothLE
{
    /// <summary>
    /// The BLE central on Android's scanner (Android 5 API) and GATT client. A scan ends by itself
    /// after <see cref="ScanTimeout"/>; each device is reported once per scan, later
    /// advertisements update it.
    /// </summary>
    public class CentralAdapter : ICentralAdapter
    {
        /// <summary>
        /// The emulator adapter uses this value as well, so both adapters end a scan after the same
        /// time.
        /// </summary>
        public static readonly TimeSpan ScanTimeout = TimeSpan.FromSeconds(10);

        public class CentralAdapterProperties
        {
            public CentralAdapterProperties(Context context, bool autoConnect)
            {
                Context = context;
                AutoConnect = autoConnect;
            }

            public Context Context { get; }

            /// <summary>
            /// Handed to ConnectGatt: true connects as soon as the device comes into reach.
            /// </summary>
            public bool AutoConnect { get; }
        }

        public static void RegisterDependency(CentralAdapterProperties properties)
        {
            DependencyService.Register<ICentralAdapter, CentralAdapter>(true, properties);
        }

        private readonly CentralAdapterProperties _properties;
        private readonly BluetoothAdapter _adapter;
        private readonly Callback _callback;
        private readonly Dictionary<string, Device> _devices = new Dictionary<string, Device>();
        private readonly HashSet<string> _reported = new HashSet<string>();
        private BluetoothLeScanner _scanner;
        private CancellationTokenSource _scan;

        public CentralAdapter(CentralAdapterProperties properties)
        {
            _properties = properties;
            _adapter = ((BluetoothManager)properties.Context.GetSystemService(Context.BluetoothService)).Adapter;
            _callback = new Callback(this);
        }

        public event EventHandler<DeviceDiscoveredEventArgs> OnDeviceDiscovered = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceConnected = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceDisconnected = delegate { };
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceFailedToConnect = delegate { };
        public event EventHandler OnScanTimeoutElapsed = delegate { };

        public void StartScanningForDevices(params string[] serviceUuids)
        {
            // Stopping first cancels the running scan's timer and stops its native scan, so only
            // one scan is active at a time.
            StopScanningForDevices();
            lock (_devices)
                _reported.Clear();
            // No UUIDs give an empty filter list, so the scan matches every advertising device. A
            // malformed UUID string throws here.
            IList<ScanFilter> filters = serviceUuids
                .Select(uuid => new ScanFilter.Builder().SetServiceUuid(ParcelUuid.FromString(uuid)).Build())
                .ToList();
            _scanner = _adapter.BluetoothLeScanner;
            _scanner.StartScan(filters, new ScanSettings.Builder().Build(), _callback);
            CancellationTokenSource scan = new CancellationTokenSource();
            _scan = scan;
            // Cancelling this scan's own source ends the delay as cancelled, which
            // OnlyOnRanToCompletion skips. The identity check drops a timer from an older scan
            // that completes anyway.
            Task.Delay(ScanTimeout, scan.Token).ContinueWith(t =>
            {
                if (_scan != scan)
                    return;
                StopScanningForDevices();
                OnScanTimeoutElapsed(this, EventArgs.Empty);
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public void StopScanningForDevices()
        {
            // Exchange removes the source and cancels it at most once, even when stops race. The
            // timer continuation also comes through here, so _scan is already null when the
            // timeout event fires.
            Interlocked.Exchange(ref _scan, null)?.Cancel();
            // _scanner is null after a stop, so repeated stops make no native call.
            _scanner?.StopScan(_callback);
            _scanner = null;
        }

        /// <summary>
        /// The device must come from this adapter; the cast throws InvalidCastException for any
        /// other IDevice.
        /// </summary>
        public void ConnectToDevice(IDevice device)
        {
            ((Device)device).Connect(_properties.Context, _properties.AutoConnect);
        }

        public void DisconnectDevice(IDevice device)
        {
            device.Disconnect();
        }

        internal static Guid ToGuid(UUID uuid)
        {
            return Guid.Parse(uuid.ToString());
        }

        internal void Connected(Device device)
        {
            OnDeviceConnected(this, new DeviceConnectionEventArgs(device));
        }

        internal void Disconnected(Device device)
        {
            OnDeviceDisconnected(this, new DeviceConnectionEventArgs(device));
        }

        internal void FailedToConnect(Device device, GattStatus status)
        {
            OnDeviceFailedToConnect(this, new DeviceConnectionEventArgs(device,
                new ErrorReport(ErrorCodes.CommunicationError.ConnectionError, "Connecting failed, GATT status " + (int)status)));
        }

        private void Found(ScanResult result)
        {
            Device device;
            bool first;
            lock (_devices)
            {
                string address = result.Device.Address;
                if (!_devices.TryGetValue(address, out device))
                {
                    device = new Device(this, result.Device);
                    _devices[address] = device;
                }
                // Add returns true only for an address not yet reported in this scan.
                first = _reported.Add(address);
            }
            // The device is updated before the discovery event, so OnDeviceDiscovered subscribers
            // already see the current RSSI and scan record.
            device.Advertised(result.Rssi, result.ScanRecord?.GetBytes());
            if (first)
                OnDeviceDiscovered(this, new DeviceDiscoveredEventArgs(device));
        }

        private sealed class Callback : ScanCallback
        {
            private readonly CentralAdapter _central;

            public Callback(CentralAdapter central)
            {
                _central = central;
            }

            public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
            {
                _central.Found(result);
            }
        }
    }
}
