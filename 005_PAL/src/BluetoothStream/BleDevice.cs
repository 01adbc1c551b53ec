using System;
using System.Collections.Generic;
using System.Linq;
using HAL.BluetoothLE;
using HAL.BluetoothLE.events;
using PAL.RemoteDevices;
using PAL.Streaming;
using PAL.BluetoothStream.events;
using UTIL.Helper;
using UTIL.Logging;

namespace PAL.BluetoothStream
{
    /// <summary>
    /// Wraps a HAL device seen by a central adapter: it tracks the connection state, forwards
    /// signal and advertisement changes, and builds a BleService for each service the HAL reports.
    /// Connect subscribes to the central's connect, disconnect and failure events, then asks the
    /// central to connect. A matching connected event swaps in the event's device, raises OnConnect
    /// and starts service discovery. Each discovered service is stored, announced, and starts its
    /// own characteristic scan; OnCharacteristicFound re-raises what that scan finds. A matching
    /// disconnected event raises OnDisconnect and then calls Dispose, which detaches the central
    /// handlers.
    /// </summary>
    public class BleDevice : IDisposable
    {
        private readonly ICentralAdapter _halCentral;
        /// <summary>
        /// Backing field. Read and write it only through _halDevice, so that the event
        /// subscriptions move along with the instance.
        /// </summary>
        private IDevice _halDevicePropertyDoNotUse;
        private IList<BleService> services;
        /// <summary>
        /// Last advertisement bytes that were raised. Each new value is compared with this one by
        /// content.
        /// </summary>
        private byte[] lastAdvertisement;

        public Guid Id => _halDevice.Id;
        public byte[] Advertisement => _halDevice.ScanRecord;
        public string Name => _halDevice.Name;
        public bool IsConnected { get; private set; }
        public int SignalStrength => _halDevice.Rssi;

        private IDevice _halDevice
        {
            get
            {
                return _halDevicePropertyDoNotUse;
            }
            set
            {
                // On the first assignment, in the constructor, the field is still null, so there
                // is nothing to unsubscribe. The new value must not be null, because it is
                // subscribed straight away.
                if (_halDevice != null)
                {
                    _halDevice.OnServiceDiscovered -= Device_OnServiceDiscovered;
                    _halDevice.OnSignalStrengthChanged -= _halDevice_OnSignalStrengthChanged;
                }
                _halDevicePropertyDoNotUse = value;
                _halDevice.OnServiceDiscovered += Device_OnServiceDiscovered;
                _halDevice.OnSignalStrengthChanged += _halDevice_OnSignalStrengthChanged;
            }
        }

        public event EventHandler<ServiceFoundEventArgs> OnServiceFound = delegate { };
        public event EventHandler<CharacteristicFoundEventArgs> OnCharacteristicFound = delegate { };
        public event EventHandler<byte[]> OnAdvertisementChanged = delegate { };
        public event EventHandler<int> OnSignalStrengthChanged = delegate { };
        public event EventHandler OnConnect = delegate { };
        public event EventHandler OnDisconnect = delegate { };
        public event EventHandler OnConnectFailed = delegate { };

        /// <summary>
        /// Built by the private constructor, so every field is null. Of the members, only
        /// ServiceById checks for Empty; the rest would read null fields.
        /// </summary>
        public static BleDevice Empty = new BleDevice();
        private BleDevice()
        {
        }

        internal BleDevice(ICentralAdapter halCentral, IDevice halDevice)
        {
            services = new DisposableCollection<BleService>();
            _halCentral = halCentral;
            _halDevice = halDevice;
            IsConnected = false;
            // Broadcast updates are subscribed only on the device given here. The _halDevice
            // setter does not move this handler to a later device.
            _halDevice.OnBroadcastDataChanged += _halDevice_OnBroadcastDataChanged;
        }

        /// <summary>
        /// Builds a new BleRemoteDevice on every call, with no caching.
        /// </summary>
        public RemoteDevice AsRemoteDevice(Guid rxCharacteristicId, Guid txCharacteristicId, byte[] advertisementData)
        {
            return new BleRemoteDevice(this, rxCharacteristicId, txCharacteristicId, advertisementData);
        }

        public BleService ServiceById(Guid serviceId)
        {
            if (this == Empty)
                return BleService.Empty;

            // Takes the first service with a matching Id. An unknown id gives BleService.Empty,
            // never null.
            var service = services.Where(s => s.Id == serviceId).FirstOrDefault();
            if (service == null)
                return BleService.Empty;
            return service;
        }

        private BleDevice StartDiscovery()
        {
            // Results come back through the OnServiceDiscovered handler attached in the _halDevice
            // setter.
            _halDevice.DiscoverServices();
            return this;
        }

        public BleDevice Connect()
        {
            // Handlers are attached before ConnectToDevice, so a connect event raised during that
            // call still arrives. Each call adds them again, so calling Connect twice without
            // Disconnect or Dispose runs each handler twice per event.
            _halCentral.OnDeviceConnected += Central_OnDeviceConnected;
            _halCentral.OnDeviceDisconnected += Central_OnDeviceDisconnected;
            _halCentral.OnDeviceFailedToConnect += Central_OnDeviceFailedToConnect;
            _halCentral.ConnectToDevice(_halDevice);
            return this;
        }

        public BleDevice Disconnect()
        {
            // OnDeviceDisconnected stays subscribed, so the resulting disconnect event still
            // reaches Central_OnDeviceDisconnected. That handler then calls Dispose, which removes
            // it.
            _halCentral.OnDeviceConnected -= Central_OnDeviceConnected;
            _halCentral.OnDeviceFailedToConnect -= Central_OnDeviceFailedToConnect;
            // Clearing disposes the services, which switches their updates off; after the link has
            // dropped there is no connection to do that on, so they are left as they are.
            if (IsConnected)
                services.Clear();
            Log.Debug("Disconnect called via Library");
            _halCentral.DisconnectDevice(_halDevice);
            return this;
        }

        /// <summary>
        /// Compares by content. Null against non-null counts as a change; both null does not.
        /// Example: last {1,2} and new {1,3} differ at index 1, giving true; {1,2} against {1,2}
        /// gives false.
        /// </summary>
        private bool advertisementChanged(byte[] newAdv)
        {
            bool nullCheckLast = lastAdvertisement == null;
            bool nullCheckNew = newAdv == null;

            if (nullCheckLast != nullCheckNew)
                return true;

            if (!nullCheckLast && !nullCheckNew)
            {
                if (lastAdvertisement.Length != newAdv.Length)
                    return true;

                for (int i = 0; i < newAdv.Length; i++)
                {
                    if (lastAdvertisement[i] != newAdv[i])
                        return true;
                }
            }
            return false;
        }

        private void Device_OnServiceDiscovered(object sender, ServiceDiscoveredEventArgs e)
        {
            // Duplicates are not checked, so a service reported twice is stored twice, and
            // ServiceById returns the first of them.
            var service = new BleService(this, e.Service);
            service.OnCharacteristicFound += Service_OnCharacteristicFound;
            services.Add(service);
            OnServiceFound(this, new ServiceFoundEventArgs(this, service));
            // The scan starts only after subscribing and adding, so characteristics found during
            // the scan are forwarded and the service can already be found by ServiceById.
            service.StartScan();
        }

        private void _halDevice_OnBroadcastDataChanged(object sender, byte[] e)
        {
            if (advertisementChanged(e))
            {
                // Stores the array reference itself; later comparisons run against that array.
                lastAdvertisement = e;
                OnAdvertisementChanged(this, lastAdvertisement);
            }
        }

        private void _halDevice_OnSignalStrengthChanged(object sender, int e)
        {
            OnSignalStrengthChanged(this, e);
        }

        private void Central_OnDeviceConnected(object sender, DeviceConnectionEventArgs e)
        {
            // The central reports every device, so only events whose Id matches this one are
            // handled.
            if (e.Device.Id == _halDevice.Id)
            {
                // Assigning through the setter moves the discovery and signal handlers onto the
                // event's instance before StartDiscovery uses it.
                _halDevice = e.Device;
                IsConnected = true;
                OnConnect(this, EventArgs.Empty);
                StartDiscovery();
                if (e.Device.ScanRecord != null)
                {
                    if (advertisementChanged(e.Device.ScanRecord))
                    {
                        lastAdvertisement = e.Device.ScanRecord;
                        OnAdvertisementChanged(this, e.Device.ScanRecord);
                    }
                }
            }
        }

        private void Central_OnDeviceDisconnected(object sender, DeviceConnectionEventArgs e)
        {
            if (e.Device.Id == _halDevice.Id)
            {
                IsConnected = false;
                OnDisconnect(this, EventArgs.Empty);

                if (e.Device.ScanRecord != null)
                {
                    if (advertisementChanged(e.Device.ScanRecord))
                    {
                        lastAdvertisement = e.Device.ScanRecord;
                        OnAdvertisementChanged(this, e.Device.ScanRecord);
                    }
                }
                // After a disconnect, the central handlers are detached, so reconnecting needs a
                // fresh Connect call.
                Dispose();
            }
        }

        

        private void Central_OnDeviceFailedToConnect(object sender, DeviceConnectionEventArgs e)
        {
            if (e.Device.Id == _halDevice.Id)
            {
                IsConnected = false;
                OnConnectFailed(this, EventArgs.Empty);
                // Unlike the other two handlers, there is no null check here. A null scan record
                // after a non-null one counts as changed, stores null and raises
                // OnAdvertisementChanged with null.
                if (advertisementChanged(e.Device.ScanRecord))
                {
                    lastAdvertisement = e.Device.ScanRecord;
                    OnAdvertisementChanged(this, e.Device.ScanRecord);
                }
            }
        }

        private void Service_OnCharacteristicFound(object sender, CharacteristicFoundEventArgs e)
        {
            // Keeps the original sender, which is the BleService, not this device.
            OnCharacteristicFound(sender, e);
        }

        public void Dispose()
        {
            // Detaches handlers only; the stored services are not cleared here.
            _halCentral.OnDeviceConnected -= Central_OnDeviceConnected;
            _halCentral.OnDeviceDisconnected -= Central_OnDeviceDisconnected;
            _halCentral.OnDeviceFailedToConnect -= Central_OnDeviceFailedToConnect;
            _halDevice.OnServiceDiscovered -= Device_OnServiceDiscovered;
        }
    }
}
