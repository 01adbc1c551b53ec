/*
 * Adds the byte identifiers, 0x01 to 0x05, under which each relay setting and the antenna choice
 * are stored.
 */
namespace Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT
{
    public class ValueIdentifier : BaseValueIdentifier
    {
        public const byte Relay1Function = 0x01;
        public const byte Relay1HoldingTime = 0x02;
        public const byte Relay2Function = 0x03;
        public const byte Relay2HoldingTime = 0x04;
        public const byte Antenna = 0x05;
    }
}
