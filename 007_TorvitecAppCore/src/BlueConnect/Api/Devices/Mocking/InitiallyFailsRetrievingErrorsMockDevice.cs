/*
 * Wraps a mock device so its first GetServiceErrors call runs with the wrapped device's Behaviour
 * set to Fail. Later calls use the Behaviour the device had when the wrapper was built. The
 * wrapper switches the shared Behaviour around the base call and keeps one flag to know whether
 * the first attempt has happened.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration;

using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces;
using System;
using System.Collections.Generic;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class InitiallyFailsRetrievingErrorsMockDevice<T> : BaseDelegateDevice<T>
        where T : class, IDevice, IBluetoothService, IMockDevice
    {
        #region Fields (3)

        private readonly T _device;
        private readonly CallbackBehaviour _defaultBehaviour;
        private bool _firstTry = true;

        #endregion Fields

        public InitiallyFailsRetrievingErrorsMockDevice(T device) : base(device)
        {
            Guard.NotNull(device, nameof(device));

            _device = device;
            // Captured once here; a Behaviour change made on the device after construction is
            // overwritten when the first call restores this value.
            _defaultBehaviour = _device.Behaviour;
        }

        #region Methods (1)

        // Public Methods (1) 

        public override void GetServiceErrors(
            Action<IBluetoothService, List<IServiceErrorData>> callback = null,
            Action<DeviceCommand, ErrorReport> errorOccurred = null)
        {
            if (_firstTry)
            {
                // First Time we want to simulate the communication error.
                _device.Behaviour = CallbackBehaviour.Fail;
            }

            // Pass through to base.
            base.GetServiceErrors(callback, errorOccurred);

            // Restoring after the base call, not before, keeps Fail in effect for exactly that one
            // call.
            if (_firstTry)
            {
                // Restore default behavior for following reads
                _device.Behaviour = _defaultBehaviour;

                // Mark device as already tried
                _firstTry = false;
            }
        }

        #endregion Methods
    }
}
