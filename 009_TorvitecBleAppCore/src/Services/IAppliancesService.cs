namespace Torvitec.BleApp.Core.Services
{
    using Torvitec.App.Core.Interfaces;
    using Torvitec.BleApp.Core.Events;
    using Torvitec.BleApp.Core.Models.Device;
    using Torvitec.Core.Collections.ObjectModel;

    using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
    using SAL.BlueConnect.API.Keys;

    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Keeps the list of taught appliances and their storage. Known devices must be fetched once
    /// before KnownApplianceForDevice is used, or it throws InvalidOperationException.
    /// FetchKnownDevicesBlocking runs the fetch on the calling thread, while FetchKnownDevicesAsync
    /// moves the initial fetch onto the thread pool. Storage is keyed by IAppliance.Device:
    /// persisting an appliance whose device is already stored replaces the stored entry, so there
    /// is at most one entry per device. TeachDeviceWithRootAccessKeyAsync invalidates the root key
    /// it uses, so the same RootAccessKey cannot pair a second time. Keep the returned
    /// AuthenticationKey, because it replaces the appliance's user key. PersistKnownDevicesAsync
    /// with shouldNotifyWatchSubsequently false skips the notification after saving. Persist and
    /// delete failures of any cause are reported as InvalidOperationException. KnownDeviceUpdated
    /// fires when the device behind an appliance changes.
    /// </summary>
    public interface IAppliancesService
    {
        /// <summary>
        /// Occurs when the <see cref="IDevice"/> of an <see cref="IAppliance"/> has changed.
        /// </summary>
        event EventHandler<ApplianceUpdatedEventArgs> KnownDeviceUpdated;

        /// <summary>
        /// Gets a read only list of known devices.
        /// </summary>
        ReadOnlyObservableList<IAppliance> KnownDevices { get; }

        /// <summary>
        /// Returns the known <see cref="IAppliance"/> for an <see cref="IDevice"/>.
        /// </summary>
        /// <param name="device">The <see cref="IDevice"/> for which the <see cref="IAppliance"/> should be returned.</param>
        /// <returns>Returns the known <see cref="IAppliance"/> for an <see cref="IDevice"/>.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown if known devices have not yet been fetched.
        /// (See <see cref="IAppliancesService.FetchKnownDevicesBlocking" />.)
        /// </exception>
        /// <exception cref="ArgumentNullException">Thrown if the <see cref="device" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">
        /// Thrown if the <see cref="device" /> is not known.
        /// </exception>
        IAppliance KnownApplianceForDevice(IDevice device);

        /// <summary>
        /// Fetches the known devices.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if some know devices cannot be read from the database.</exception>
#pragma warning disable RCS1046 // Missing 'Async' suffix in method name. Reason: Will lead to conflict with Msbuild properties.
        void FetchKnownDevicesBlocking();
#pragma warning restore RCS1046 // Missing 'Async' suffix in method name.

        /// <summary>
        /// Fetches the known devices.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if some know devices cannot be read from the database.</exception>
        Task FetchKnownDevicesBlockingAsync();

        /// <summary>
        /// Performs the initial fetching of all known devices on a thread from the thread pool.
        /// </summary>
        Task FetchKnownDevicesAsync();

        /// <summary>
        /// Teaches a new device with a given qr string.
        /// </summary>
        /// <param name="qrCode">The qr-code, which will be teached.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A <see cref="ITeachingDevice" />.</returns>
        Task<ITeachingDevice> TeachNewDeviceAsync(string qrCode, CancellationToken cancellationToken);

        /// <summary>
        /// Executes the pairing process with a <see cref="RootAccessKey"/>. As a result the
        /// <see cref="UserAccessKey"/> of the <see cref="IAppliance" /> is replaced with another <see cref="AuthenticationKey"/>
        /// and the <see cref="RootAccessKey"/> is invalidated.
        /// </summary>
        /// <param name="appliance">The known <see cref="IAppliance" /> for which the <see cref="UserAccessKey"/>
        /// should be replaced. The <see cref="IAppliance.Device" /> of the given <see cref="IAppliance" />
        /// is used to execute the pairing process.</param>
        /// <param name="key">The <see cref="RootAccessKey"/> for the connection.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>An <see cref="AuthenticationKey"/> for the request.</returns>
        Task<AuthenticationKey> TeachDeviceWithRootAccessKeyAsync(IAppliance appliance, RootAccessKey key, CancellationToken cancellationToken);

        /// <summary>
        /// Saves a know device to the database. An existing device with the same <see cref="IAppliance.Device" />
        /// is replaced with the device that is going to be persisted.
        /// </summary>
        /// <param name="appliance">The <see cref="IAppliance" /> which should be persisted.</param>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the operation fails for any reason (e.g. database errors).
        /// </exception>
        Task PersistKnownDeviceAsync(IAppliance appliance);

        /// <summary>
        /// Saves a collection of known appliances to the database. An existing appliance with the same <see cref="IAppliance.Device" />
        /// is replaced with the appliance that is going to be persisted.
        /// </summary>
        /// <param name="appliances">The <see cref="IList{T}" /> of <see cref="IAppliance" />s which should be persisted.</param>
        /// <param name="shouldNotifyWatchSubsequently">If true, <b>KnownDevicesWereUpdated</b> will be invoked
        /// after the persisting process has finished.</param>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the operation fails for any reason (e.g. database errors).
        /// </exception>
        Task PersistKnownDevicesAsync(IList<IAppliance> appliances, bool shouldNotifyWatchSubsequently);

        /// <summary>
        /// Removes a given device from the database.
        /// </summary>
        /// <param name="appliance">The appliance to remove.</param>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the operation fails for any reason (e.g. database errors).
        /// </exception>
        Task DeleteKnownDeviceAsync(IAppliance appliance);
    }
}
