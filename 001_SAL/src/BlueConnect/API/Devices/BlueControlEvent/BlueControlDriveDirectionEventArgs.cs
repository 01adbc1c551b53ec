using System;

namespace SAL.BlueConnect.API.Devices.BlueControlEvent
{
    /// <summary>
    /// Eventargumente für die Fahrtrichtung
    /// </summary>
    public class BlueControlDriveDirectionEventArgs : EventArgs, IBlueControlDriveDirection
    {
        private DriveType _driveDirecton;

        public DriveType DriveType
        {
            get { return _driveDirecton; }
        }

        /// <summary>
        /// Konstruktor für die Fahrrichtung
        /// </summary>
        public BlueControlDriveDirectionEventArgs(byte driveType)
        {
            // Unknown bytes still cast to DriveType and are not rejected.
            _driveDirecton = (DriveType) driveType;
        }
    }
}
