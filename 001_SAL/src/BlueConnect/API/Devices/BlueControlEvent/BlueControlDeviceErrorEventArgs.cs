/*
 * Carries a device error as two raw bytes, main and sub group, stored unchanged and exposed
 * read-only.
 */
using System;

namespace SAL.BlueConnect.API.Devices.BlueControlEvent
{
    public class BlueControlDeviceErrorEventArgs : EventArgs, IBlueControlDeviceError
    {
        private byte _mainGroup;

        private byte _subGroup;

        
        public byte MainGroup
        {
            get { return _mainGroup; }
        }

        public byte SubGroup
        {
            get { return _subGroup; }
        }

        /// <summary>
        /// Konstruktr für die Fehler Event Argumente
        /// </summary>
        public BlueControlDeviceErrorEventArgs(byte mainError, byte subError)
        {
            // mainError feeds MainGroup and subError feeds SubGroup, with no range check.
            _mainGroup = mainError;
            _subGroup = subError;
        }
    }
}
