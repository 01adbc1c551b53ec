/*
 * Adds the antenna identifier used by residential construction settings.
 */
namespace Torvitec.BleApp.Core.Models.Settings.Devices.ResidentialConstruction
{
    public class ValueIdentifier : BaseValueIdentifier
    {
        public const byte Antenna = 0x65; // == 101
    }
}
