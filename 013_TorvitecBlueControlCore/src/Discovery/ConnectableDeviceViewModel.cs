/*
 * Lists a Bluetooth device that can be connected, labelled by the serial number from the device's
 * service state, and re-reads that label into Title whenever the device reports a changed ID.
 */
using System;
using System.Globalization;
using MvvmCross.WeakSubscription;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.BlueControl.Core.Discovery
{
    public class ConnectableDeviceViewModel: DeviceInRangeViewModel
    {
        private readonly IDisposable _deviceIdChangedSubscription;

        public ConnectableDeviceViewModel(IDevice device) : base(device, GetLabel(device))
        {
            // Weak subscription, so the device's event does not keep this view model alive; it is
            // disposed in Dispose before the base class.
            _deviceIdChangedSubscription = device.WeakSubscribe(nameof(device.OnDeviceIdChanged), OnDeviceIdChanged);
        }

        private static string GetLabel(IDevice device) => device.BluetoothService.ServiceState.Data.SerialNumber.SerialNo
            .ToString(CultureInfo.InvariantCulture);

        private void OnDeviceIdChanged(object sender, EventArgs e)
        {
            Title = GetLabel(Model);
        }

        protected override void Dispose(bool disposing)
        {
            _deviceIdChangedSubscription.Dispose();

            base.Dispose(disposing);
        }
    }
}
