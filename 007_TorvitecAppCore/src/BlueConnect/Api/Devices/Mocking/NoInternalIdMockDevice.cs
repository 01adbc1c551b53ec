/*
 * Wraps a mock device so it reports Guid.Empty as its internal id and starts with Behaviour set to
 * Fail; its other members come from BaseDelegateDevice.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration;

using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.IO.Router;
using System;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    public class NoInternalIdMockDevice<T> : BaseDelegateDevice<T>
        where T : class, IDevice, IBluetoothService, IMockDevice
    {
        public NoInternalIdMockDevice(T device) : base(device)
        {
            // Set on the wrapper in the constructor, so it is in place before any call made
            // through this instance.
            Behaviour = CallbackBehaviour.Fail;
        }

        #region Properties (1)

        public override Guid InternalId => Guid.Empty;

        #endregion Properties
    }
}
