/*
 * Abstract discovery contract: start and stop discovery, an event for each device found, an event
 * when discovery finishes, a device list, and lookup by Id. EmptyDeviceController is the shared
 * Empty: its start, stop and lookup calls log a warning, and lookup returns RemoteDevice.Empty.
 */
using PAL.RemoteDevices.events;
using System;
using System.Collections.Generic;
using UTIL.Logging;

namespace PAL.RemoteDevices
{
    public abstract class RemoteDeviceController
    {
        public static readonly RemoteDeviceController Empty = new EmptyDeviceController();

        public abstract event EventHandler<RemoteDeviceEventArgs> OnDeviceFound;
        public abstract event EventHandler OnDiscoverFinished;

        public abstract IList<RemoteDevice> Devices { get; }

        public abstract void StartDiscovery();
        public abstract void StopDiscovery();
        public abstract RemoteDevice DeviceById(Guid id);
    }

    class EmptyDeviceController : RemoteDeviceController
    {
        public override event EventHandler<RemoteDeviceEventArgs> OnDeviceFound = delegate { };
        public override event EventHandler OnDiscoverFinished = delegate { };

        /// <summary>
        /// Returns a new list on every read, so anything added to it is gone on the next read.
        /// </summary>
        public override IList<RemoteDevice> Devices => new List<RemoteDevice>();

        public override RemoteDevice DeviceById(Guid id)
        {
            Log.Warn($"Ups Something went wrong... (Using method DeviceById() on RemoteDeviceController.Empty)");
            return RemoteDevice.Empty;
        }

        public override void StartDiscovery()
        {
            Log.Warn($"Ups Something went wrong... (Using method StartDiscovery() on RemoteDeviceController.Empty)");
        }

        public override void StopDiscovery()
        {
            Log.Warn($"Ups Something went wrong... (Using method StopDiscovery() on RemoteDeviceController.Empty)");
        }
    }

}
