using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SAL.BlueConnect.API.Devices;
using Torvitec.App.Core.Disposables;
using Torvitec.App.Core.BlueConnect.Connectivity;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Linq;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api;

/// <summary>
/// This default implementation notifies about BT LE devices with Estalon API support that are in proximity.
/// Creation of instances is discouraged by the compiler because internal types are used in the constructor. You
/// are supposed to let the IoC provider construct objects for you.
/// </summary>
public sealed class DefaultDeviceDiscoverer : SafeDisposable, IDeviceDiscoverer
{
    private readonly IDeviceExplorer _deviceExplorer;
    private readonly IDeviceProximityStateStore _proximityStateStore;
    private readonly IConnectivityTrackerFactory _connectivityTrackerFactory;
    /// <summary>
    /// Read-only view over _devices, so callers can observe the proximity list but only this class
    /// changes it.
    /// </summary>
    private readonly ReadOnlyObservableList<IDevice> _devicesInProximity;
    private readonly ObservableCollection<IDevice> _devices = new();
    /// <summary>
    /// Holds one tracker per device id; entries are set when an unknown device is found and looked
    /// up on later sightings and on loss.
    /// </summary>
    private readonly Dictionary<Guid, IConnectivityTracker> _trackers = new();

    private IDisposable? _scanListener;

    /// <summary>
    /// Gets the list of known devices with Estalon API support that are in proximity.
    /// </summary>
    public ReadOnlyObservableList<IDevice> DevicesInProximity
    {
        get
        {
            EnsureUndisposed();
            return _devicesInProximity;
        }
    }

    /// <summary>
    /// After a scan surfaces a new device in proximity this event will fire. Subscribing after discovery
    /// started has to be done carefully since a scan may be already running.
    /// </summary>
    public event EventHandler<DeviceEventArgs>? DeviceFound;

    /// <summary>
    /// If a device has not been heard from in a while because it hast gone out of proximity, this event
    /// will fire.
    /// </summary>
    public event EventHandler<DeviceEventArgs>? DeviceLost;

    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    /// <param name="deviceExplorer">For discovery of new devices</param>
    /// <param name="scanner">For a continuous scan to become effective</param>
    /// <param name="proximityStateStore">For device proximity states</param>
    /// <param name="connectivityTrackerFactory">to create connectivity trackers</param>
    public DefaultDeviceDiscoverer(
        IDeviceExplorer deviceExplorer,
        ContinuousScan scanner,
        IDeviceProximityStateStore proximityStateStore,
        IConnectivityTrackerFactory connectivityTrackerFactory)
    {
        Guard.NotNull(deviceExplorer, nameof(deviceExplorer));
        Guard.NotNull(scanner, nameof(scanner));
        Guard.NotNull(proximityStateStore, nameof(proximityStateStore));
        Guard.NotNull(connectivityTrackerFactory, nameof(connectivityTrackerFactory));
        _deviceExplorer = deviceExplorer;
        _proximityStateStore = proximityStateStore;
        _connectivityTrackerFactory = connectivityTrackerFactory;
        _devicesInProximity = new ReadOnlyObservableList<IDevice>(_devices);
        deviceExplorer.OnDeviceFound += OnDeviceExplorerFoundDevice;
        // The scan listener is taken at construction, so scanning becomes effective as soon as the
        // instance exists and stays so until disposal.
        _scanListener = scanner.AddScanListener();
    }

    public IDevice? DeviceInProximityById(Guid deviceId)
    {
        EnsureUndisposed();
        // Goes through the property so a disposed instance fails the same way as a direct property
        // access.
        return DevicesInProximity.FirstOrDefault(device => device.DeviceId == deviceId);
    }

    protected override void Dispose(bool disposing)
    {
        // Unsubscribing first keeps explorer events from reaching an instance whose scan listener
        // is already released.
        _deviceExplorer.OnDeviceFound -= OnDeviceExplorerFoundDevice;
        _scanListener?.Dispose();
        // Cleared so a repeated dispose does not dispose the listener twice.
        _scanListener = null;
        lock (_devices)
        {
            // Only trackers of devices still in proximity are live; the others were disposed on loss.
            foreach (var device in _devices)
            {
                var tracker = GetTracker(device.DeviceId);
                if (tracker == null) continue;
                tracker.DeviceLost -= OnTrackerLostDevice;
                tracker.Dispose();
            }
            _trackers.Clear();
        }
    }

    private void OnDeviceExplorerFoundDevice(
        object? sender,
        DeviceEventArgs e)
    {
        // A null event argument or a null device is ignored rather than thrown.
        var device = e?.Device;
        if (device == null)
            return;

        NotifyDeviceFound(device);
    }

    private void NotifyDeviceFound(IDevice device)
    {
        // Sightings and losses can arrive from different sources; locking on _devices serialises
        // the index lookup with the add, replace or remove that follows.
        lock (_devices)
        {
            // A repeat sighting replaces the entry in place and raises no DeviceFound, so
            // subscribers see each device only once while it stays in proximity.
            if (IsKnownDevice(device, out var index))
            {
                FoundKnownDevice(device, index);
                return;
            }

            FoundUnknownDevice(device);
        }
    }

    private bool IsKnownDevice(
        IDevice device,
        out int index) =>
        IsKnownDevice(device.DeviceId, out index);

    private bool IsKnownDevice(Guid deviceId, out int index)
    {
        index = _devices.IndexOf(d => d.DeviceId == deviceId);
        // IndexOf returns -1 when no device matches.
        return index > -1;
    }

    private void FoundKnownDevice(IDevice device, int index)
    {
        var deviceId = device.DeviceId;
        // Keeps the most recent device object for the id at the same position, which avoids a
        // remove and add on the observable list.
        _devices[index] = device;
        var state = _proximityStateStore.AddOrUpdate(deviceId);
        // The tracker may be absent, so the proximity refresh is skipped in that case.
        GetTracker(deviceId)?.NotifyIsInProximity(state);
    }

    private IConnectivityTracker? GetTracker(Guid deviceId)
    {
        _trackers.TryGetValue(deviceId, out var tracker);
        return tracker;
    }

    private void SetTracker(Guid deviceId, IConnectivityTracker tracker)
    {
        _trackers[deviceId] = tracker;
    }

    private void FoundUnknownDevice(IDevice device)
    {
        var deviceId = device.DeviceId;
        _devices.Add(device);
        // DeviceFound is raised inside the lock, so handlers run before the proximity state and
        // tracker exist for this device.
        DeviceFound?.Invoke(this, new DeviceEventArgs(device));
        var state = _proximityStateStore.AddOrUpdate(deviceId);
        var tracker = _connectivityTrackerFactory.CreateTracker(state);
        // The subscription is what later removes the device; it is undone in LostKnownDevice
        // before the tracker is disposed.
        tracker.DeviceLost += OnTrackerLostDevice;
        SetTracker(deviceId, tracker);
    }

    private void OnTrackerLostDevice(
        object? sender,
        DeviceProximityStateEventArgs e)
    {
        NotifyDeviceLost(e.State.DeviceId);
    }

    private void NotifyDeviceLost(Guid deviceId)
    {
        lock (_devices)
        {
            // A loss for an id no longer in the list is ignored, so a second loss report has no
            // effect.
            if (!IsKnownDevice(deviceId, out var index)) return;
            LostKnownDevice(_devices[index], index);
        }
    }

    private void LostKnownDevice(IDevice device, int index)
    {
        _devices.RemoveAt(index);
        DeviceLost?.Invoke(this, new DeviceEventArgs(device));
        // The tracker stays in _trackers after disposal; if the same id is found again, SetTracker
        // overwrites it with a new one.
        var tracker = GetTracker(device.DeviceId);
        if (tracker != null)
        {
            tracker.DeviceLost -= OnTrackerLostDevice;
            tracker.Dispose();
        }
    }
}
