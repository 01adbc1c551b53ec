/*
 * The outcome of a disconnect: successful, forced, cancelled, or none.
 */
namespace Torvitec.BlueControl.Core.Connection
{
    public enum DisconnectFromDeviceResult
    {
        None,
        SuccessfullyDisconnected,
        ForcefullyDisconnected,
        Cancelled
    }
}
