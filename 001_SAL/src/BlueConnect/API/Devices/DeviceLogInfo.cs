/*
 * Turns the payload bytes of one device log record into an ordered list of named, decoded values,
 * with the byte layout chosen by the record's tag. The constructor stores the bytes and calls
 * ParseData at once, which dispatches to one parser per known tag. Each parser reads fields at
 * fixed offsets and gates them on the payload length, so a short payload yields only its leading
 * entries. Each field is wrapped in a DeviceLogValue subclass that decodes itself as an id, time,
 * action or notification. ToString then joins the entries as key="value" pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAL.BlueConnect.API.Devices
{
    public class DeviceLogInfo
    {
        /// <summary>
        /// Payload of one record; the parsers only read it, at fixed offsets.
        /// </summary>
        private readonly byte[] _deviceLogData;

        /// <summary>
        /// Entry names used as keys in Log; every parser labels the leading two-byte id at offsets
        /// 0-1 with BlockedRootIdTrigger.
        /// </summary>
        private const string RootIdName = "AdminID";

        private const string BlockedRootIdTrigger = "CausingAdminId";

        private const string UserID = "UserID";

        private const string OtkID = "OtkID";

        private const string ToggledChannel = "ToggledChannel";

        private const string Action = "Action";

        private const string Notification = "Notification";

        private const string OldTime = "OldTime";

        private const string NewTime = "NewTime";

        /// <summary>
        /// Null when the payload was empty, an empty list for a tag without a parser, otherwise
        /// entries in payload order; being a list of pairs rather than a dictionary, it keeps that
        /// order and allows a key to appear more than once.
        /// </summary>
        internal List<KeyValuePair<string, DeviceLogValue>> Log { get; private set; }

        /// <summary>
        /// The parsed values in record order, for the app's log view.
        /// </summary>
        public List<KeyValuePair<string, DeviceLogValue>> LogToken => Log;

        internal DeviceLogInfo(byte[] deviceLogData, LogTag tag)
        {
            _deviceLogData = deviceLogData;
            // Parsing happens here, so the object is complete once construction returns and there
            // is no separate parse step to call.
            ParseData(tag);
        }

        private void ParseData(LogTag tag)
        {
            // An empty payload returns before Log is created, so Log and LogToken stay null;
            // ToString checks for that case.
            if (_deviceLogData.Length == 0)
            {
                return;
            }

            // Created before the switch, so an unhandled tag still leaves a non-null, empty list.
            Log = new List<KeyValuePair<string, DeviceLogValue>>();


            switch (tag)
            {
                case LogTag.BLOCKED_ADMIN:
                    ParseLogForBlockAdmin();
                    break;
                case LogTag.REGISTER_ROOT:
                    ParseLogForRegisterAdmin();
                    break;
                case LogTag.RELAIS:
                    ParseLogForRelaisSwitchingOrToggeling();
                    break;
                case LogTag.BLOCKED_USER:
                    ParseLogForBlockedUser();
                    break;
                case LogTag.BLOCKED_OTK:
                    ParseLogForBlockedOTK();
                    break;
                case LogTag.EXECUTED_ADMIN_ACTION:
                    ParseLogForExecutedAdminAction();
                    break;
                case LogTag.CLOCKTIME_CHANGED:
                    ParseLogForClockTimeChanged();
                    break;
                case LogTag.ACTION_REJECTED:
                    ParseLogForActionRejected();
                    break;
                case LogTag.IMPULS_WITH_CLOCK:
                    ParseLogForImpulsWithClock();
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Layout is id at bytes 0-1, channel at byte 2, old time at bytes 3-6 and new time at
        /// bytes 7-10; for example a 7-byte payload gives id, channel and OldTime but no NewTime.
        /// </summary>
        private void ParseLogForImpulsWithClock()
        {
            if (_deviceLogData.Length < 2)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Take(2).ToArray())));

            if (_deviceLogData.Length < 3)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(ToggledChannel,
                new DeviceLogValueID(_deviceLogData.Skip(2).Take(1).ToArray())));


            if (_deviceLogData.Length < 7)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(OldTime,
                new DeviceLogValueTime(_deviceLogData.Skip(3).Take(4).ToArray())));


            if (_deviceLogData.Length < 11)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(NewTime,
                new DeviceLogValueTime(_deviceLogData.Skip(7).Take(4).ToArray())));
        }


        /// <summary>
        /// Layout is id at bytes 0-1 and a two-byte action code at bytes 2-3, which
        /// DeviceLogValueAction matches against DeviceAction.
        /// </summary>
        private void ParseLogForExecutedAdminAction()
        {
            if (_deviceLogData.Length < 2)
            {
                return;
            }
            var id = BitConverter.ToUInt16(_deviceLogData, 0);

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Take(2).ToArray())));

            if (_deviceLogData.Length < 4)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(Action, new DeviceLogValueAction(_deviceLogData.Skip(2).Take(2).ToArray())));
        }

        /// <summary>
        /// Reads a two-byte id at 0-1, another two-byte id at 2-3 and one byte at 4, each gated by
        /// its own length check.
        /// </summary>
        private void ParseLogForBlockedOTK()
        {
            if (_deviceLogData.Length < 2)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Take(2).ToArray())));

            if (_deviceLogData.Length < 4)
            {
                return;
            }
            var id = BitConverter.ToUInt16(_deviceLogData, 2);

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Skip(2).Take(2).ToArray())));

            if (_deviceLogData.Length < 5)
            {
                return;
            }
            var minuteFlags = _deviceLogData[4];

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Skip(4).Take(1).ToArray())));
        }

        /// <summary>
        /// Layout is the causing id at bytes 0-1, the user id at bytes 2-3 and the OTK id at bytes
        /// 4-5; a 4-byte payload stops after the user id.
        /// </summary>
        private void ParseLogForBlockedUser()
        {
            if (_deviceLogData.Length < 2)
            {
                return;
            }
            var id = BitConverter.ToUInt16(_deviceLogData, 0);

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Take(2).ToArray())));

            if (_deviceLogData.Length < 4)
            {
                return;
            }
            var blockedId = BitConverter.ToUInt16(_deviceLogData, 2);

            Log.Add(new KeyValuePair<string, DeviceLogValue>(UserID, new DeviceLogValueID(_deviceLogData.Skip(2).Take(2).ToArray())));

            if (_deviceLogData.Length < 6)
            {
                return;
            }
            var otkId = BitConverter.ToUInt16(_deviceLogData, 4);

            Log.Add(new KeyValuePair<string, DeviceLogValue>(OtkID, new DeviceLogValueID(_deviceLogData.Skip(4).Take(2).ToArray())));
        }

        /// <summary>
        /// Only the two-byte id at offsets 0-1 is read; any further bytes are ignored.
        /// </summary>
        private void ParseLogForRegisterAdmin()
        {
            if (_deviceLogData.Length < 2)
            {
                return;
            }
            var id = BitConverter.ToUInt16(_deviceLogData, 0);

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Take(2).ToArray())));
        }

        /// <summary>
        /// Reads the id at bytes 0-1, a one-byte user id at byte 2, a two-byte OTK id at bytes 3-4
        /// and the channel at byte 5.
        /// </summary>
        private void ParseLogForRelaisSwitchingOrToggeling()
        {
            if (_deviceLogData.Length < 2)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Take(2).ToArray())));

            if (_deviceLogData.Length < 4)
            {
                return;
            }
            Log.Add(new KeyValuePair<string, DeviceLogValue>(UserID, new DeviceLogValueID(_deviceLogData.Skip(2).Take(1).ToArray())));

            if (_deviceLogData.Length < 5)
            {
                return;
            }
            Log.Add(new KeyValuePair<string, DeviceLogValue>(OtkID, new DeviceLogValueID(_deviceLogData.Skip(3).Take(2).ToArray())));

            if (_deviceLogData.Length < 6)
            {
                return;
            }
            var channel = _deviceLogData[5];
            Log.Add(new KeyValuePair<string, DeviceLogValue>(ToggledChannel, new DeviceLogValueID(_deviceLogData.Skip(5).Take(1).ToArray())));
        }

        /// <summary>
        /// Needs four bytes before adding anything, so a 2- or 3-byte payload yields no entries;
        /// bytes 0-1 are the causing id and bytes 2-3 the blocked admin id.
        /// </summary>
        private void ParseLogForBlockAdmin()
        {
            if (_deviceLogData.Length < 4)
            {
                return;
            }
            var id = BitConverter.ToUInt16(_deviceLogData, 0);

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger,new DeviceLogValueID(_deviceLogData.Take(2).ToArray())));

            var blockedId = BitConverter.ToUInt16(_deviceLogData, 2);

            Log.Add(new KeyValuePair<string, DeviceLogValue>(RootIdName, new DeviceLogValueID(_deviceLogData.Skip(2).Take(2).ToArray())));
        }

        /// <summary>
        /// Layout is id at bytes 0-1, old time at bytes 2-5 and new time at bytes 6-9; an 8-byte
        /// payload gives the id and OldTime only.
        /// </summary>
        private void ParseLogForClockTimeChanged()
        {
            if (_deviceLogData.Length < 2)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Take(2).ToArray())));

            if (_deviceLogData.Length < 6)
            {
                return;
            }
            else
            {
                Log.Add(new KeyValuePair<string, DeviceLogValue>(OldTime, new DeviceLogValueTime(_deviceLogData.Skip(2).Take(4).ToArray())));
            }

            if (_deviceLogData.Length < 10)
            {
                return;
            }
            else
            {
                Log.Add(new KeyValuePair<string, DeviceLogValue>(NewTime, new DeviceLogValueTime(_deviceLogData.Skip(6).Take(4).ToArray())));
            }
        }

        /// <summary>
        /// Layout is id 0-1, user id at byte 2, OTK id 3-4, action 5-6 and notification 7-8; a
        /// 7-byte payload stops after the action.
        /// </summary>
        private void ParseLogForActionRejected()
        {
            if (_deviceLogData.Length < 2)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(BlockedRootIdTrigger, new DeviceLogValueID(_deviceLogData.Take(2).ToArray())));

            if (_deviceLogData.Length < 3)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(UserID, new DeviceLogValueID(_deviceLogData.Skip(2).Take(1).ToArray())));


            if (_deviceLogData.Length < 5)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(OtkID, new DeviceLogValueID(_deviceLogData.Skip(3).Take(2).ToArray())));

            if (_deviceLogData.Length < 7)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(Action, new DeviceLogValueAction(_deviceLogData.Skip(5).Take(2).ToArray())));

            if (_deviceLogData.Length < 9)
            {
                return;
            }

            Log.Add(new KeyValuePair<string, DeviceLogValue>(Notification, new DeviceLogValueNotification(_deviceLogData.Skip(7).Take(2).ToArray())));
        }

        public override string ToString()
        {
            // Returns an empty string for both a null and an empty Log.
            if (Log == null || Log.Count == 0)
            {
                return "";
            }

            var allLogValues = "";
            foreach (var item in Log)
            {
                allLogValues += item.Key + string.Format("=\"{0}\"", item.Value) + ", ";
            }
            // Log holds at least one entry here, so the string ends in ", " and trimming two
            // characters removes it; two entries give [Log=CausingAdminId="5", UserID="3"].
            allLogValues = allLogValues.Substring(0, allLogValues.Length - 2);

            return string.Format("[Log={0}]", allLogValues);
        }
    }
}
