
/*
 * A contract that exposes only a get-only flag saying whether the scanner service is started.
 */
namespace Torvitec.BleApp.Android.Services
{
    public interface IForegroundScannerService
    {

        bool IsStarted { get; }
    }
}
