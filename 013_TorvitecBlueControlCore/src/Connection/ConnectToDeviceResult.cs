/*
 * The outcome of connecting, naming which page, if any, was navigated to.
 */
namespace Torvitec.BlueControl.Core.Connection
{
    public enum ConnectToDeviceResult
    {
        None,
        NotNavigated,
        NavigatedToServiceAndMaintenance,
        NavigatedToKindOfCommissioningSelection
    }
}
