/*
 * Two QR code position kinds: device and gate.
 */
namespace Torvitec.BlueControl.Core.DataCodes.Scanning
{
    public enum QrCodePositionType
    {
        Device,
        Gate
    }
}
