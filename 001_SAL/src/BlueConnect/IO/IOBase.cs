/*
 * Defines how a handler reads response packages from a remote device's stream and writes device
 * notifications to an outgoing notifying stream, either synchronously or asynchronously. Each
 * implementation keeps the IOCache it receives at construction. A shared no-op instance is used
 * where no real handler exists: it logs a warning and reports a read as finished, while its async
 * write only returns false.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PAL.RemoteDevices;
using PAL.Streaming;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.Cache;
using UTIL.Logging;

namespace SAL.BlueConnect.IO
{
    internal abstract class IOBase
    {
        protected IOCache cache;

        /// <summary>
        /// A single shared no-op instance whose cache is null, so nothing should read the cache
        /// through it.
        /// </summary>
        public static readonly IOBase Empty = new EmptyIO();

        protected IOBase(IOCache cache)
        {
            this.cache = cache;
        }

        public abstract IOResponseState ReadPackage(RemoteDevice device, Stream inStream);

        public abstract bool WriteNotification(RemoteDevice device, NotifingStream outStream, DeviceAction action,
            DeviceCommand command);

        public abstract Task<bool> WriteNotificationAsync(RemoteDevice device, NotifingStream outStream,
            DeviceAction action, DeviceCommand command);

        private class EmptyIO : IOBase
        {
            public EmptyIO() : base(null)
            {
            }

            public override IOResponseState ReadPackage(RemoteDevice device, Stream inStream)
            {
                Log.Warn("Called ReadPackage() on EmptyIO...");
                // Passing true marks this as the last response package, so a caller waiting for
                // the end of a response stops here.
                return new IOResponseState(true);
            }

            public override bool WriteNotification(RemoteDevice device, NotifingStream outStream, DeviceAction action,
                DeviceCommand command)
            {
                Log.Warn("Called WriteNotification() on EmptyIO...");
                return true;
            }

            public async override Task<bool> WriteNotificationAsync(RemoteDevice device, NotifingStream outStream,
                DeviceAction action, DeviceCommand command)
            {
                // Unlike the synchronous write, this returns false and logs nothing.
                return await Task.FromResult(false);
            }
        }
    }
}
