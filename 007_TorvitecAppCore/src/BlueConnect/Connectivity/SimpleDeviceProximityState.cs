/*
 * Keeps one mutable proximity record per device id and stamps it with the current time whenever
 * AddOrUpdate is called. A known id has its existing instance updated in place, so every call
 * returns the same object and a tracker holding it sees the new timestamp.
 */
using Torvitec.App.Core.Calendar;
using Torvitec.Core;
using System;
using System.Collections.Concurrent;

namespace Torvitec.App.Core.BlueConnect.Connectivity;

public class SimpleDeviceProximityState : IDeviceProximityState
{
    public SimpleDeviceProximityState(Guid deviceId)
    {
        Guard.NotEmpty(deviceId, nameof(deviceId));

        DeviceId = deviceId;
    }

    public Guid DeviceId { get; }

    public DateTimeOffset? LatestProximityTimestamp { get; set; }
}

public class SimpleDeviceProximityStateStore : IDeviceProximityStateStore
{
    private readonly ConcurrentDictionary<Guid, SimpleDeviceProximityState> _instances = new();

    public IDeviceProximityState AddOrUpdate(Guid deviceId)
    {
        // ConcurrentDictionary may run the Add or Update delegate more than once under contention;
        // both only set the timestamp to now.
        return _instances.AddOrUpdate(deviceId, Add, Update);
    }

    private static SimpleDeviceProximityState Add(Guid deviceId)
    {
        var instance = new SimpleDeviceProximityState(deviceId);
        SetLatestProximityTimestampToNow(instance);

        return instance;
    }

    private static SimpleDeviceProximityState Update(Guid deviceId, SimpleDeviceProximityState state)
    {
        SetLatestProximityTimestampToNow(state);

        return state;
    }

    private static void SetLatestProximityTimestampToNow(IDeviceProximityState state)
    {
        state.LatestProximityTimestamp = DateTimeReference.Now;
    }
}
