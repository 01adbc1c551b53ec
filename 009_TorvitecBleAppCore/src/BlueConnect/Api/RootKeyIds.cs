/*
 * Two fixed 16-bit identifiers, 1 for the primary and 2 for the secondary root key.
 */
namespace Torvitec.BleApp.Core.BlueConnect.Api;

public static class RootKeyIds
{
    public const ushort Primary = 0x0001;

    public const ushort Secondary = 0x0002;
}
