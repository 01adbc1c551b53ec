/*
 * Turns an error notification into a failing response without reading the stream: it logs the
 * device id and type, and builds an ErrorReport from the type's enum number and name.
 */
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using System;
using System.IO;
using UTIL.Logging;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.BlueControl.reader.Notifications
{
    class ErrorNotification : BlueControlNotificationBase
    {
        public ErrorNotification(BlueControlNotificationType type, IOCache cache) : base(type, cache)
        {           
        }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            Log.Debug(string.Format("Device:{0} cancels Action because: {1}", device.Id, Type));

            return new IOResponseState(true, true, new ErrorReport((int)Type, Type.ToString()));
        }
    }
}
