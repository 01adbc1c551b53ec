/*
 * Wraps a system-info report: a raw code byte turned into a SystemInfo value, plus a signed 16-bit
 * reading kept as given.
 */
using System;

namespace SAL.BlueConnect.API.Devices.BlueControlEvent
{
    public class BlueControlSystemInfoArgs : EventArgs, IBlueControlSystemInfo
    {
        private SystemInfo _systemInfo;

        private short _value;

        public short Value
        {
            get { return _value; }
        }

        public SystemInfo SystemInfo
        {
            get { return _systemInfo; }
        }

        public BlueControlSystemInfoArgs(byte systemInfo, short value)
        {
            _value = value;

            // Codes 0x01 to 0x05 map one to one onto named members; 0x00 and every other code, say
            // 0x07, fall to UNDEFINED, so an unknown code never becomes an unnamed enum value.
            switch (systemInfo)
            {
                case 0x00:
                    _systemInfo = SystemInfo.UNDEFINED;
                    break;
                case 0x01:
                    _systemInfo = SystemInfo.LEARNED_POWER;
                    break;
                case 0x02:
                    _systemInfo = SystemInfo.COUNT_HCP_MEMBER;
                    break;
                case 0x03:
                    _systemInfo = SystemInfo.RADIO_CODE_SAVED;
                    break;
                case 0x04:
                    _systemInfo = SystemInfo.RADIO_CODE_LEARNABLE;
                    break;
                case 0x05:
                    _systemInfo = SystemInfo.RADIO_CODES_DELETED;
                    break;
                default:
                    _systemInfo = SystemInfo.UNDEFINED;
                    break;
            }
        }
    }
}
