/*
 * Kinds of gate; Sectional has value 0 and so is the enum's default.
 */
namespace Torvitec.BleApp.Core.Models
{
    public enum GateType
    {
        Sectional,
        SideSectional,
        Wing,
        OnePiece,
    }
}
