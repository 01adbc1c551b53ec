/*
 * Runs each call to the underlying device inside the communication lock taken from the explorer
 * provider, through the two Locked helpers, so the pause of scanning in ContinuousScan applies to
 * every request. Batch property writing holds the lock for the whole batch and reports progress
 * per property. The synchronous queries go to the device object without the lock. Connecting
 * returns a DeviceConnection that watches the device for drops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.BlueConnect.Api.Devices.Connection;
using Torvitec.App.Core.BlueConnect.Api.Devices.Exceptions;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using SAL.BlueConnect.API.Keys;
using static SAL.BlueConnect.API.Devices.EngineType;

namespace Torvitec.App.Core.BlueConnect.Api.Devices
{
    /// <summary>
    /// The async API of one device: every request to the device holds the communication lock
    /// while it runs, so requests never overlap with each other or with scanning.
    /// </summary>
    public class AsyncDevice : IAsyncDevice
    {
        public AsyncDevice(IDevice device, IDeviceExplorerProvider deviceExplorerProvider)
        {
            Guard.NotNull(device, nameof(device));
            Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));

            UnderlyingDevice = device;
            // The lock comes from the provider; with the base provider every device built from it
            // gets the same scanner, so requests to different devices wait for one another.
            CommunicationLock = deviceExplorerProvider.CommunicationLock;
        }

        public IDevice UnderlyingDevice { get; }

        public ICommunicationLock CommunicationLock { get; }

        public Product Product => UnderlyingDevice.BluetoothService.Product;

        public async Task<IDeviceConnection> ConnectAsync()
        {
            // The connection object is created only after the connect call returns; a throwing
            // connect produces none, and the lock is already released when it is built.
            await Locked(() => UnderlyingDevice.ConnectAsync()).ConfigureAwait(false);
            return new DeviceConnection(this);
        }

        public Task DisconnectAsync() => Locked(() => UnderlyingDevice.DisconnectAsync());

        [Obsolete("Use LoadPropertiesAsync(IReadOnlyCollection<byte> menuIndexes = null) instead")]
        public Task<SortedDictionary<byte, SortedSet<short>>> LoadPropertiesAsync(List<byte> menuIndexes)
        {
            // The cast picks the IReadOnlyCollection overload, which List implements, instead of
            // calling this method again.
            return LoadPropertiesAsync((IReadOnlyCollection<byte>)menuIndexes);
        }

        public Task<SortedDictionary<byte, SortedSet<short>>> LoadPropertiesAsync(IReadOnlyCollection<byte> menuIndexes = null)
        {
            // An empty collection loads all properties, as null does.
            var filter = menuIndexes?.Count > 0 ? menuIndexes : null;
            // With a null collection the lifted Count > 0 is null, which compares as false, so
            // null also reaches the device as null.
            return Locked(() => UnderlyingDevice.LoadPropertiesAsync(filter));
        }

        public Task<IReadOnlyList<IServiceData>> GetServiceDataAsync() => Locked(() => UnderlyingDevice.GetServiceDataAsync());

        public Task SetPropertiesForDeviceAsync(AuthenticationKey key, SortedDictionary<byte, SortedSet<short>> properties)
        {
            return Locked(() => UnderlyingDevice.SetPropertiesForDeviceAsync(key, properties));
        }

        /// <summary>
        /// Sends the properties one at a time; the first one the device refuses stops the
        /// transmission with a <see cref="SetPropertyFailedException"/>.
        /// </summary>
        public async Task SetPropertiesForDeviceAsync(SortedDictionary<byte, SortedSet<short>> properties, IProgress<IPropertyTransmissionProgress> transmissionProgress = null)
        {
            Guard.NotNull(properties, nameof(properties));

            var progress = new PropertyTransmissionProgress(properties.Count);
            // Progress at zero is reported before the lock is awaited. Example: three properties
            // report 0, then 1, 2 and 3 transmitted out of 3.
            transmissionProgress?.Report(progress);

            // One lock for the whole batch, so no scan or other command runs between two
            // properties.
            using (await CommunicationLock.LockForCommand().ConfigureAwait(false))
            {
                foreach (var property in properties)
                {
                    // One menu index with its whole set of values per call.
                    var single = new SortedDictionary<byte, SortedSet<short>> { [property.Key] = property.Value };
                    try
                    {
                        await UnderlyingDevice.SetPropertiesForDeviceAsync(single).ConfigureAwait(false);
                    }
                    catch (ErrorException ex)
                    {
                        // The reported value is the lowest in the set, or zero when the set is
                        // empty; exceptions other than ErrorException pass through unwrapped.
                        throw new SetPropertyFailedException(property.Key, property.Value.FirstOrDefault(), ex);
                    }

                    // A new object per report, so a report that an IProgress implementation
                    // handles later is not changed by the next one.
                    progress = new PropertyTransmissionProgress(properties.Count) { Transmitted = progress.Transmitted + 1 };
                    transmissionProgress?.Report(progress);
                }
            }
        }

        public Task ExecuteChannelAsync(DeviceAction channel, AuthenticationKey key)
        {
            return Locked(() => UnderlyingDevice.ExecuteChannelAsync(channel, key));
        }

        [Obsolete("Use GetVersionAsync instead.")]
        public Task<string> GetSoftwareVersionAsync(SoftwareVersion hardwareKind)
        {
            return Locked(() => UnderlyingDevice.GetSoftwareVersionAsync(hardwareKind));
        }

        public async Task<ControlVersion> GetVersionAsync(SoftwareVersion versionKind = SoftwareVersion.CONTROL_UNIT)
        {
            var version = await Locked(() => UnderlyingDevice.GetSoftwareVersionAsync(versionKind)).ConfigureAwait(false);
            return new ControlVersion(version);
        }

        public Task<DateTime> GetDeviceTimeAsync() => Locked(() => UnderlyingDevice.GetDeviceTimeAsync());

        public Task SetDeviceTimeAsync() => Locked(() => UnderlyingDevice.SetDeviceTimeAsync());

        public Task<IReadOnlyList<IServiceErrorData>> GetServiceErrorsAsync() => Locked(() => UnderlyingDevice.GetServiceErrorsAsync());

        public Task<string> GetDOPNumberAsync() => Locked(() => UnderlyingDevice.GetDOPNumberAsync());

        public Task SetDOPNumberAsync(string dopNumber) => Locked(() => UnderlyingDevice.SetDOPNumberAsync(dopNumber));

        /// <summary>
        /// The newest of the recorded maintenances; null when none is recorded.
        /// </summary>
        public async Task<DateTime?> GetLastMaintenanceTimeAsync()
        {
            var maintenances = await GetLatestMaintenanceTimesAsync().ConfigureAwait(false);
            // The empty check is needed because Max over an empty sequence of non-nullable values
            // throws.
            return maintenances.Count == 0 ? (DateTime?)null : maintenances.Max(m => m.Timestamp);
        }

        /// <summary>
        /// These synchronous queries go to the underlying device without the communication lock.
        /// </summary>
        public bool GetRequestsTime() => UnderlyingDevice.RequestsTime();

        public IReadOnlyList<DeviceAction> GetGrantedChannels() => UnderlyingDevice.GrantedChannels();

        public IReadOnlyList<DeviceAction> GetGrantedActions() => UnderlyingDevice.GrantedActions();

        public Engine GetDeviceEngineType() => UnderlyingDevice.Engine().DeviceEngine;

        public Engine GetDeviceEngine() => UnderlyingDevice.Engine().DeviceEngine;

        public Task<IReadOnlyList<IServicePropertyHistory>> GetMenuHistoryAsync() => Locked(() => UnderlyingDevice.GetMenuHistoryAsync());

        public Task<IReadOnlyList<IDailyRides>> GetDailyRidesAsync() => Locked(() => UnderlyingDevice.GetDailyRidesAsync());

        public Task<IReadOnlyList<IServiceMaintenanceData>> GetLatestMaintenanceTimesAsync() => Locked(() => UnderlyingDevice.GetLatestMaintenanceTimesAsync());

        public bool IsTeached() => UnderlyingDevice.IsTeached();

        public Task<string> GetSAPManufacturerNumber(SoftwareVersion softwareVersion = SoftwareVersion.CONTROL_UNIT)
        {
            return Locked(() => UnderlyingDevice.GetSAPManufacturerNumberAsync(softwareVersion));
        }

        private async Task Locked(Func<Task> request)
        {
            // The releaser is disposed even when the request throws, so a failed request frees the
            // lock and lets scanning resume.
            using (await CommunicationLock.LockForCommand().ConfigureAwait(false))
            {
                await request().ConfigureAwait(false);
            }
        }

        private async Task<T> Locked<T>(Func<Task<T>> request)
        {
            using (await CommunicationLock.LockForCommand().ConfigureAwait(false))
            {
                // Awaited inside the using, so the lock is held until the result is there.
                return await request().ConfigureAwait(false);
            }
        }
    }
}
