/*
 * Named Bluetooth LE availability states, each a condition that blocks use.
 */
namespace Torvitec.BlueControl.Core.Bluetooth
{
    public enum BleAvailabilityState
    {
        NotSupported,
        LocationServicesDisabled,
        LocationPermissionDenied,
        BluetoothDeactivated
    }
}
