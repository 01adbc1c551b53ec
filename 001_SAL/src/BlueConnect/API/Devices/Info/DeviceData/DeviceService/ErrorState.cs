using System;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData.DeviceService
{
    /// <summary>
    /// Representation for the ErrorState from HCP3 Devices
    /// </summary>
    public class ErrorState
    {
        public byte MainError
        {
            get
            {
                // Throws if the constructor failed; two bytes are always allocated, so index 1 is
                // valid.
                return _errorBytes[0];
            }
        }

        public byte SubError
        {
            get
            {
                return _errorBytes[1];
            }
        }

        private byte[] _errorBytes;

        private readonly byte _errorByteLength = 2;

        public ErrorState(byte[] advertisement, int position)
        {
            _errorBytes = new byte[_errorByteLength];
            // Copies the main and sub error bytes starting at position; fewer than two bytes
            // remaining there throws.
            Buffer.BlockCopy(advertisement, position, _errorBytes, 0, _errorBytes.Length);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return string.Format("Fehler = \"{0}\", Unterfehler=\"{1}\"", MainError, SubError);
        }
    }
}
