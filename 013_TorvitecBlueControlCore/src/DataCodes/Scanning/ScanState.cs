/*
 * Scanner states: scanning, processing, inactive, error and closing.
 */
namespace Torvitec.BlueControl.Core.DataCodes.Scanning
{
    public enum ScanState
    {
        Scanning,
        Processing,
        Inactive,
        Error,
        Closing
    }
}
