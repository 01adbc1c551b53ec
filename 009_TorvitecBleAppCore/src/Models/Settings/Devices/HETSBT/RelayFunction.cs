/*
 * Relay mode stored as a short: Tentative is 1 and Switching is 2.
 */
namespace Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT;

public enum RelayFunction : short
{
    Tentative       = 1,
    Switching       = 2,
}
