namespace Torvitec.BleApp.Android.Services
{
    /// <summary>
    /// Request codes of the scan service's pending intents; ForegroundService is also the id of
    /// its foreground notification.
    /// </summary>
    public enum PendingIntentRequestCode
    {
        Default = 0,
        ForegroundService = ForegroundScanConstants.SERVICE_RUNNING_NOTIFICATION_ID,
    }
}
