/*
 * Error categories for IServiceErrorData.ErrorType, stored in one byte with a German display text
 * in each Description attribute.
 */
using System.ComponentModel;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    public enum ServiceErrorCategory : byte
    {
        [Description("Undefiniert")] UNDEFINED = 0x00,
        [Description("Fahrtensteuerung")] RUN_CONTROL = 0x02,
        [Description("Ablaufsteuerung")] FLOW_CONTROL = 0x04,
        [Description("Kommunikation")] COMMUNICATION = 0x08,
        /// <summary>
        /// RUN_CONTROL, FLOW_CONTROL and COMMUNICATION are single bits, and ALL is 0xFF with every
        /// bit set, although the enum has no Flags attribute.
        /// </summary>
        [Description("Alles")] ALL = 0xFF
    }
}
