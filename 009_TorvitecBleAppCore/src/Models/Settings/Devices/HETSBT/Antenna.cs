/*
 * Antenna choice stored as a short, with Internal 1 and External 2; the ResidentialConstruction
 * Antenna uses 0 and 1 instead, so do not convert between the two by number.
 */
namespace Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT;

public enum Antenna : short
{
    Internal        = 1,
    External        = 2,
}
