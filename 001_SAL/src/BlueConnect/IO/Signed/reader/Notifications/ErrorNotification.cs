namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    using System.IO;

    using Cache;
    using PAL.RemoteDevices;
    using UTIL.Logging;
    using UTIL.StateReportHandling;

    /// <summary>
    /// Notification-Handler used for Error-Notifications coming from the device
    /// This Notification-Handler doesnt do anything else than create an ErrorReport with the notification's error-code and hand it to the high-level.
    /// </summary>
    internal class ErrorNotification : SignedNotificationBase
    {
        public ErrorNotification(SignedNotificationType type, IOCache cache)
            : base(type, cache)
        { }
        
        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            Log.Debug(string.Format("Device:{0} cancels Action because: {1}", device.Id, Type));
            // The error code is the numeric value of the notification type and its name is the
            // message. The stream is not read.
            return new IOResponseState(true, true, new ErrorReport((int)Type, Type.ToString()));
        }
    }
}
