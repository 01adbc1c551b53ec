using System;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    public interface IServiceMaintenanceData
    {
        /// <summary>
        /// Gets the timestamp when device got maintained
        /// </summary>
        DateTime Timestamp { get; }

        /// <summary>
        /// Door cycle count belonging to this maintenance entry, matching the DoorCycles field of
        /// IServiceFactoryReset.
        /// </summary>
        uint DoorCycles { get; }
    }
}
