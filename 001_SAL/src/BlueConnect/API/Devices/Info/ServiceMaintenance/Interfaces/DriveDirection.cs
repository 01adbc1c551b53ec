using System.ComponentModel;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    /// <summary>
    /// Determines the enum that holds the gate's drive direction for service daily rides feature
    /// </summary>
    public enum DriveDirection : byte
    {
        /// <summary>
        /// UNDEFINED has no explicit value, so it is 0. Member order does not follow value order:
        /// STOP (0x03) is declared before OPEN (0x01).
        /// </summary>
        [Description("Undefiniert")] UNDEFINED,
        [Description("Stop")] STOP = 0x03,
        [Description("Auf")] OPEN = 0x01,
        [Description("Zu")] CLOSE = 0x02,
        [Description("Teilöffnung")] PARTIALLY_OPEN = 0x04,
        /// <summary>
        /// RWA has no explicit value, so it takes the previous value plus one: PARTIALLY_OPEN 0x04
        /// + 1 = 0x05. Moving this line changes its number. The German Description texts are the
        /// display names.
        /// </summary>
        [Description("RWA")] RWA,
        [Description("Lüftungsposition")] VENTILATION_POSITION = 0x06
    }
}
