/*
 * Battery icon levels from empty to full, plus a separate charging state.
 */
namespace Torvitec.BleApp.Core.Models
{
    public enum BatteryIconCategory
    {
        Empty,
        OneQuarter,
        OneThird,
        TwoThird,
        Full,
        Charging
    }
}
