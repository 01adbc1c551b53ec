/*
 * Lists app identifiers; Default and BluGate are aliases sharing the values of Torvitec and
 * Velretix.
 */
namespace Torvitec.BleApp.Core.Configurations
{
    public enum CustomAppId
    {
        Torvitec,
        Cymero,
        Midazo,
        Cynetec,
        Velretix,
        Default = Torvitec,
        BluGate = Velretix,
    }
}
