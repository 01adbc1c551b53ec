using System;
using System.Threading.Tasks;
using SAL.BlueConnect.API.Devices.BluetoothDevice;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    /// <summary>
    /// A mapper that simulates disconnects from devices.
    /// </summary>
    public class DisconnectingMockDevice<T> : BaseDelegateDevice<T> where T : class, IDevice, IBluetoothService, IMockDevice
    {
        /// <summary>
        /// Every successful connect schedules one drop after this delay; a new value only affects
        /// connects made after the change.
        /// </summary>
        public TimeSpan DisconnectDelay { get; set; } = TimeSpan.FromSeconds(15d);
        private bool _connected;

        public DisconnectingMockDevice(T device) : base(device)
        {
            // Clears the flag on any disconnect, so a drop still scheduled does not raise a second
            // disconnect event.
            OnDeviceDisconnected += OnDisconnected;
        }

        /// <summary>
        /// Connects to the device.
        /// </summary>
        /// <param name="connectionSucceeded">Handler to be invoked when connection succeeded.</param>
        /// <param name="errorOccured">Handler to be invoked when an error while connection occurred.</param>
        public override void Connect(Action<IDevice, DeviceConnectedParameter> connectionSucceeded = null, Action<UTIL.StateReportHandling.ErrorReport> errorOccured = null)
        {
            base.Connect((device, connectedParameter) => {
                // The flag is set before the caller's handler runs, so a disconnect raised from
                // that handler is not undone.
                _connected = true;
                ScheduleDisconnect();
                connectionSucceeded?.Invoke(device, connectedParameter);
            }, errorOccured);
        }

        private void ScheduleDisconnect()
        {
            // Nothing cancels this timer; after a disconnect followed by a quick reconnect, the
            // earlier timer still fires and drops the new connection early, since only the flag is
            // checked.
            Task.Delay(DisconnectDelay).ContinueWith(_ => {
                if (_connected) {
                    RaiseDeviceDisconnected();
                }
            }, TaskScheduler.Default);
        }

        private void OnDisconnected(object sender, EventArgs e) {
            _connected = false;
        }
    }
}
