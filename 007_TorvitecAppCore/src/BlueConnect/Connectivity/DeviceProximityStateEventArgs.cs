/*
 * Carries the proximity state of the device a tracker reports through DeviceLost; a null state is
 * rejected.
 */
using Torvitec.Core;
using System;

namespace Torvitec.App.Core.BlueConnect.Connectivity;

public class DeviceProximityStateEventArgs : EventArgs
{
    public IDeviceProximityState State { get; }

    public DeviceProximityStateEventArgs(IDeviceProximityState state)
    {
        Guard.NotNull(state, nameof(state));

        State = state;
    }
}
