/*
 * Lists serial ports through an IComPortAdapter taken from the dependency service at construction.
 * StartDiscovery wraps each port in a SeriellStreamDevice, adds it to a disposable list and raises
 * OnDeviceFound for it, then raises OnDiscoverFinished. StopDiscovery only raises
 * OnDiscoverFinished. DeviceById searches the collected devices and falls back to
 * RemoteDevice.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HAL.ComPort;
using PAL.RemoteDevices;
using PAL.RemoteDevices.events;
using UTIL.DependencyService;
using UTIL.Helper;

namespace PAL.SeriellStream
{
    public class SeriellStreamExplorer : RemoteDeviceController
    {
        private IComPortAdapter _comPortAdapter;

        private IList<RemoteDevice> _devices;

        public override IList<RemoteDevice> Devices => _devices;

        public override event EventHandler<RemoteDeviceEventArgs> OnDeviceFound = delegate { };
        public override event EventHandler OnDiscoverFinished = delegate { };

        public SeriellStreamExplorer()
        {
            _comPortAdapter = DependencyService.Get<IComPortAdapter>();
            _devices = new DisposableCollection<RemoteDevice>();
        }

        public override RemoteDevice DeviceById(Guid id)
        {
            // First match wins, which matters when repeated discovery has added several devices
            // with the same Id.
            var device = Devices.Where(d => d.Id == id).FirstOrDefault();
            if (device == null)
                return RemoteDevice.Empty;
            return device;
        }

        /// <summary>
        /// Each call adds new device objects even for ports already listed, so the same port can
        /// appear more than once with the same Id.
        /// </summary>
        public override void StartDiscovery()
        {
            var comPorts = _comPortAdapter.AvailableComPortsAsync();
            // Result blocks the calling thread until the port list is ready; a failure in the task
            // surfaces here as an AggregateException.
            foreach (var comPort in comPorts.Result)
            {
                var device = new SeriellStreamDevice(comPort);
                _devices.Add(device);
                OnDeviceFound(this, new RemoteDeviceEventArgs(device));
            }
            OnDiscoverFinished(this, new EventArgs());
        }

        public override void StopDiscovery()
        {
            OnDiscoverFinished(this, new EventArgs());
        }
    }
}
