using System;
using System.Collections.Generic;

namespace SAL.BlueConnect.API.Devices
{
    /// <summary>
    /// Device log, containing several device log entrys.
    /// </summary>
    public class DeviceLog : List<DeviceLogEntry>
    {
        public DeviceLog() {}
    }

    /// <summary>
    /// Device log entry.
    /// </summary>
    public class DeviceLogEntry
    {
        /// <summary>
        /// Device log entry timestamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public DateTime TimeStamp { get; private set; }

        /// <summary>
        /// Device log entry tag assocciated with certain information.
        /// </summary>
        /// <value>The tag.</value>
        public LogTag LogTag { get; private set; }

        /// <summary>
        /// The device log data.
        /// </summary>
        /// <value>The data.</value>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gets the log info. Taging the log data into a readable information.
        /// Each log Id has different info.
        /// </summary>
        /// <value>The log info.</value>
        public DeviceLogInfo LogInfo { get; private set; }

        /// <summary>
        /// The device counts seconds from 2000-01-01 UTC; adding the offset from 1970 turns it into
        /// a Unix time. Example: timeStamp 86400 gives 2000-01-02 00:00 UTC, then converted to
        /// local time.
        /// </summary>
        internal DeviceLogEntry(ushort logTag, uint timeStamp, byte[] logData)
        {
            LogTag = (LogTag)logTag;
            Data = logData;

            var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt = dt.AddSeconds(timeStamp);
            dt = dt.AddSeconds(WELTARIO_CONSTANT_YEAR_2000);

            this.TimeStamp = dt.ToLocalTime();
            LogInfo = new DeviceLogInfo(Data, LogTag);
        }

        /// <summary>
        /// Number of seconds between 1970-01-01 and 2000-01-01 UTC. Public and not readonly, so
        /// changing it shifts every later timestamp.
        /// </summary>
        public static uint WELTARIO_CONSTANT_YEAR_2000 = 946684800;
    }
}
