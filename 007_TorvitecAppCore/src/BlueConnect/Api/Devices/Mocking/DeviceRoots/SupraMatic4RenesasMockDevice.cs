using System;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// A SupraMatic 4 of the second generation built on the Renesas controller, which runs its own
    /// firmware line.
    /// </summary>
    public class SupraMatic4RenesasMockDevice : SupraMatic4V2MockDevice
    {
        public SupraMatic4RenesasMockDevice(Guid deviceId) : base(deviceId)
        {
        }

        public override string SoftwareVersionControlUnit => "EE001780-08.aa";
    }
}
