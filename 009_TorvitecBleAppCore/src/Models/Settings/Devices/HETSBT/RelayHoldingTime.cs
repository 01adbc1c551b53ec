/*
 * Relay holding times stored as short values numbered 1 to 6 in rising order. The number is an
 * index and not a count of seconds; For10Seconds, for example, is 4.
 */
namespace Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT;

public enum RelayHoldingTime : short
{
    For1Second      = 1,
    For3Seconds     = 2,
    For5Seconds     = 3,
    For10Seconds    = 4,
    For20Seconds    = 5,
    For2Minutes     = 6,
}
