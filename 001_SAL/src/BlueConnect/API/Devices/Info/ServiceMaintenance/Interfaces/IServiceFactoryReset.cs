using System;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    /// <summary>
    /// Records a factory reset together with the door cycle count taken before that reset.
    /// </summary>
    public interface IServiceFactoryReset
    {

        /// <summary>
        /// Gets the timestamp when the factory reset has been made
        /// </summary>
        DateTime Timestamp { get; }
        /// <summary>
        /// Gets the number of door cycles before the factory reset
        /// </summary>
        uint DoorCycles { get; }
    }
}
