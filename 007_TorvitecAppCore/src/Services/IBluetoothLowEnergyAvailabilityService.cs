/*
 * Reports whether Bluetooth LE is available and enabled, whether it needs location services, and
 * whether permissions are granted; StateChanged is the event for changes to this state.
 */
using System;

namespace Torvitec.App.Core.Services
{
    public interface IBluetoothLowEnergyAvailabilityService
    {
        event EventHandler StateChanged;

        bool IsAvailable { get; }
        bool IsEnabled { get; }
        bool RequiresLocationServices { get; }
        bool BluetoothPermissionsGranted { get; }
    }
}
