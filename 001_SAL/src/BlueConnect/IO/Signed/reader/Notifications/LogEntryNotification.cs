/*
 * Parses one device log entry per chunk. It writes the entry to the debug log and stores it in the
 * cache's DeviceLog as a dictionary keyed timeStamp, logTag and logData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using UTIL.Logging;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    class LogEntryNotification : SignedNotificationBase
    {
        private bool _lastChunk;

        public LogEntryNotification(SignedNotificationType type, IOCache cache, bool lastChunk) : base(type, cache)
        {
            _lastChunk = lastChunk;
        }
        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader inReader = new BinaryReader(stream);
            // Same as stream.Position > 0: nothing is read until the caller has consumed part of
            // the stream.
            if (stream.Length > (stream.Length - stream.Position))
            {

                // Layout: length byte, tag byte, UInt32 timestamp, then the data, so a length of 4
                // makes a 10-byte entry. ReadBytes returns fewer bytes if the stream ends early.
                byte dataLength = inReader.ReadByte();
                byte logTag = inReader.ReadByte();
                UInt32 timeStamp = inReader.ReadUInt32();
                byte[] logData = inReader.ReadBytes(dataLength);

                Log.Debug(String.Format("LogEntry received - {0} -- {1} -- {2})", logTag, BitConverter.ToString(logData), timeStamp), "E:\\Jenkins\\Builds\\TelnoTra-Telnotra_Complete_Deployment_Torvitec_57361\\ble-libraries\\2_SAL\\Sourcecode\\BlueConnect\\IO\\Signed\\reader\\Notifications\\LogEntryNotification.cs", 32);

                Dictionary<string, object> logEntry = new Dictionary<string, object>();
                logEntry["timeStamp"] = timeStamp;
                logEntry["logTag"] = logTag;
                logEntry["logData"] = logData;
                Cache.DeviceLog.Add(logEntry);

            }

            return new IOResponseState(_lastChunk);
        }
    }
}
