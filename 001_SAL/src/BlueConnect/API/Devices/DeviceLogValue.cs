/*
 * Decodes a slice of a log payload into a typed value. The base class keeps the raw bytes, and
 * each subclass decodes them in its constructor into an id, an action with a user-or-OTK flag, a
 * local time or a notification type. ToString in each subclass renders the decoded value for
 * display.
 */
using System;

namespace SAL.BlueConnect.API.Devices
{
    public abstract class DeviceLogValue
    {
        protected internal byte[] LogValue { get; private set; }
        public abstract override string ToString();

        public DeviceLogValue(byte[] logEntry)
        {
            LogValue = logEntry;
        }
    }

    public class DeviceLogValueID : DeviceLogValue
    {
        public DeviceLogValueID(byte[] logEntry) : base(logEntry)
        {
            ID = ConvertByteArrayToLong(LogValue);
        }

        public long ID { get; private set; }

        /// <summary>
        /// An id that was not logged: 0.
        /// </summary>
        public DeviceLogValueID() : this(new byte[1])
        {
        }


        /// <summary>
        /// Picks the integer width from the slice length and reads it in the platform's byte order,
        /// so on a little-endian machine {0x05, 0x01} gives 261; any other length falls back to the
        /// first byte, so a 3-byte slice yields only byte 0.
        /// </summary>
        private long ConvertByteArrayToLong(byte[] logValue)
        {
            
            switch (logValue.Length)
            {
                case 1:
                    return logValue[0];
                case 2:
                    return BitConverter.ToUInt16(logValue, 0);
                case 4:
                    return BitConverter.ToUInt32(logValue, 0);
                case 8:
                    return BitConverter.ToInt64(logValue, 0);
                
            }

            return logValue[0];
        }

        public override string ToString()
        {
            return ID.ToString();
        }
    }

    public class DeviceLogValueAction : DeviceLogValue
    {
        public DeviceLogValueAction(byte[] logEntry) : base(logEntry)
        {
            // Must be set before the conversion, because ConvertLogEntryToAction sets the flag to
            // true on a match with bit 0x100 and a later assignment would overwrite it.
            ExecutedByUserOrOTK = false;
            Action = ConvertLogEntryToAction(LogValue);
        }

        public DeviceAction Action { get; private set; }
        public bool ExecutedByUserOrOTK { get; private set; }


        public override string ToString()
        {
            return string.Format("{0} Executed by User: {1}", Action.ToString(), ExecutedByUserOrOTK);
        }

        /// <summary>
        /// Reads the first two bytes as a ushort and compares them with the low 16 bits of each
        /// DeviceAction value, in enum order; an exact match returns that action, while a match
        /// with 0x100 added also sets ExecutedByUserOrOTK, so for a value of 0x02 a logged 0x0102
        /// gives that action with the flag true, and no match gives UNKNOWN.
        /// </summary>
        private DeviceAction ConvertLogEntryToAction(byte[] logEntry)
        {
            var logEntryToUint16 = BitConverter.ToUInt16(logEntry, 0);

            foreach (var item in Enum.GetValues(typeof(DeviceAction)))
            {
                var deviceAction = BitConverter.ToUInt16(BitConverter.GetBytes((uint) item), 0);
                if (deviceAction == logEntryToUint16)
                {
                    return (DeviceAction) item;
                }
                else if ((deviceAction | 0x100) == logEntryToUint16)
                {
                    ExecutedByUserOrOTK = true;
                    return (DeviceAction) item;
                }
            }
            return DeviceAction.UNKNOWN;
        }
    }

    public class DeviceLogValueTime : DeviceLogValue
    {
        public DeviceLogValueTime(byte[] logEntry) : base(logEntry)
        {
            DateTime utcTime;
            // Seconds are counted from 1970 plus the WELTARIO_CONSTANT_YEAR_2000 offset, then changed
            // to local time. Any other length leaves DateTime at its default value.
            switch (LogValue.Length)
            {
                case 4:
                    utcTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    // Converts to local time using the time zone of the machine running the code.
                    utcTime = utcTime.AddSeconds(BitConverter.ToUInt32(LogValue, 0));
                    utcTime = utcTime.AddSeconds(DeviceLogEntry.WELTARIO_CONSTANT_YEAR_2000);
                    DateTime = utcTime.ToLocalTime();
                    break;
                case 8:
                    utcTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    utcTime = utcTime.AddSeconds(BitConverter.ToUInt64(LogValue, 0));
                    utcTime = utcTime.AddSeconds(DeviceLogEntry.WELTARIO_CONSTANT_YEAR_2000);
                    DateTime = utcTime.ToLocalTime();
                    break;
                default:
                    break;
            }
        }

        public DateTime DateTime { get; private set; }

       
        public override string ToString()
        {
            return DateTime.ToString("G");
        }
    }

    public class DeviceLogValueNotification : DeviceLogValue
    {
        public DeviceLogValueNotification(byte[] logEntry) : base(logEntry)
        {
            Type = ConvertLogEntryToActionNotificationType(logEntry);
        }

        public IO.Signed.SignedNotificationType Type { get; private set; }

        public override string ToString()
        {
            return Type.ToString();
        }

        private IO.Signed.SignedNotificationType ConvertLogEntryToActionNotificationType(byte[] logValue)
        {
            // Matches the first two bytes, read as a ushort, against each enum value; a code not
            // in the enum gives UNKNOWN_ACTION.
            var logValueToUint16 = BitConverter.ToUInt16(logValue, 0);

            foreach (var item in Enum.GetValues(typeof(IO.Signed.SignedNotificationType)))
            {
                if (logValueToUint16 == (ushort) item)
                {
                    return (IO.Signed.SignedNotificationType) item;
                }
            }

            return IO.Signed.SignedNotificationType.UNKNOWN_ACTION;
        }
    }
}
