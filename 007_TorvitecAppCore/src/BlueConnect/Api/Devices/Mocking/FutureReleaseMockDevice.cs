/*
 * Wraps a mock device so software version queries return fixed strings held in its own properties
 * rather than the wrapped device's values. GetSoftwareVersion picks the string by the requested
 * SoftwareVersion and delivers it through Delayed.Execute, so the callback runs later rather than
 * inside the call.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;

using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.IO.Router;
using System;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class FutureReleaseMockDevice<T> : BaseDelegateDevice<T>
        where T : class, IDevice, IBluetoothService, IMockDevice
    {
        public FutureReleaseMockDevice(T device) : base(device)
        {
        }

        #region Properties (3)

        public string FutureSoftwareVersionControlUnit { get; } = "EE001780-00.bv";
        public string FutureSoftwareVersionDisplay { get; } = "EE001682-00.cu";
        public string SapManufacturingNumber { get; } = "001-223-1223-22";

        #endregion Properties

        #region Methods (1)

        // Public Methods (1) 

        public override void GetSoftwareVersion(
            SoftwareVersion softwareVersion = SoftwareVersion.DEFAULT,
            Action<string> OnSoftwareVersionReceived = null,
            Action<DeviceCommand, ErrorReport> errorOccured = null)
        {
            string version;
            // DISPLAY and CONTROL_UNIT get their own strings; DEFAULT and any other value fall
            // through to SapManufacturingNumber.
            switch (softwareVersion)
            {
                case SoftwareVersion.DISPLAY:
                    version = FutureSoftwareVersionDisplay;
                    break;
                case SoftwareVersion.CONTROL_UNIT:
                    version = FutureSoftwareVersionControlUnit;
                    break;
                default:
                    version = SapManufacturingNumber;
                    break;
            }

            // The version is chosen before scheduling, so the deferred callback sees the value for
            // the requested kind; a null callback makes the deferred work a no-op.
            Delayed.Execute(() =>
            {
                OnSoftwareVersionReceived?.Invoke(version);
            });
        }

        #endregion Methods
    }
}
