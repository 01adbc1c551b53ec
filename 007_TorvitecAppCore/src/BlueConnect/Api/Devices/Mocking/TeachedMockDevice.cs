using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    /// <summary>
    /// Marks the wrapped device as paired from construction on.
    /// </summary>
    public class TeachedMockDevice<T> : BaseDelegateDevice<T>
        where T : class, IDevice, IBluetoothService, IMockDevice
    {
        public TeachedMockDevice(T device) : base(device)
        {
            IsTeached = true;
        }
    }
}
