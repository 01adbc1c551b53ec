/*
 * Lists the device kinds the API distinguishes, numbered 0 to 5 in declaration order.
 */
namespace Torvitec.App.Core.BlueConnect.Api.Devices
{
    public enum DeviceKind
    {
        HETSBT,
        SupraMatic4,
        RollMatic2,
        SilentDrive2,
        ST560,
        ST545,
    }
}
