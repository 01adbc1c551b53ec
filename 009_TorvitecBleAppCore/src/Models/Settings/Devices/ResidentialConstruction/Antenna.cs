/*
 * Antenna choice stored as a short and counted from zero: Internal is 0 and External is 1.
 */
namespace Torvitec.BleApp.Core.Models.Settings.Devices.ResidentialConstruction;

public enum Antenna : short
{
    Internal = 0,
    External = 1,
}
