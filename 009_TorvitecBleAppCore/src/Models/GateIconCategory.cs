/*
 * Gate icon steps from Close through quarter, half and three-quarter to Full.
 */
namespace Torvitec.BleApp.Core.Models
{
    public enum GateIconCategory
    {
        Close,
        OneQuarter,
        Half,
        ThreeQuarter,
        Full
    }
}
