/*
 * Maps each BLE availability state to the localized message shown for it, with one string per
 * state. The discard arm throws ArgumentOutOfRangeException for any other value, including an
 * integer cast to the enum that names no member, instead of returning a message.
 */
using System;
using Torvitec.BlueControl.Core.Bluetooth;
using Torvitec.BlueControl.Core.Localization;

namespace Torvitec.BlueControl.Core.Connection
{
    public class BleAvailabilityStateToMessageConverter : IBleAvailabilityStateToMessageConverter
    {
        public string Convert(BleAvailabilityState bleAvailabilityState) => 
            bleAvailabilityState switch
            {
                BleAvailabilityState.NotSupported => Strings.BluetoothUnavailableMessage,
                BleAvailabilityState.LocationServicesDisabled => Strings.LocationServicesDisabled,
                BleAvailabilityState.LocationPermissionDenied => Strings.LocationPermissionDenied,
                BleAvailabilityState.BluetoothDeactivated => Strings.BluetoothDeactivatedMessage,
                _ => throw new ArgumentOutOfRangeException("The provided value is not a valid BleAvailabilityState"),
            };
    }
}
