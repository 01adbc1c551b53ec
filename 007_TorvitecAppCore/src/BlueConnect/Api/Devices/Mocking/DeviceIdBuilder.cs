using System;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking
{
    /// <summary>
    /// Edits the last section of a device id (the last six bytes), which carries the token
    /// identifier of a mock device in its low four bytes.
    /// </summary>
    public readonly struct DeviceIdBuilder
    {
        private const int LastSectionStart = 10;
        private const int IdentifierStart = 12;

        private readonly byte[] _bytes;

        public DeviceIdBuilder(in Guid deviceId)
        {
            _bytes = deviceId.ToByteArray();
        }

        public Guid Value => new Guid(_bytes);

        public DeviceIdBuilder ClearLastSection()
        {
            var bytes = (byte[])_bytes.Clone();
            Array.Clear(bytes, LastSectionStart, bytes.Length - LastSectionStart);
            return new DeviceIdBuilder(new Guid(bytes));
        }

        public DeviceIdBuilder SetTokenIdentifier(uint identifier)
        {
            var bytes = (byte[])_bytes.Clone();
            for (var i = 0; i < 4; i++)
            {
                // Written big-endian, so the identifier reads as the end of the id's text form.
                bytes[bytes.Length - 1 - i] = (byte)(identifier >> (8 * i));
            }

            return new DeviceIdBuilder(new Guid(bytes));
        }

        /// <summary>
        /// An id whose last section holds more than the four identifier bytes gives
        /// <see cref="uint.MaxValue"/>.
        /// </summary>
        public uint GetTokenIdentifier()
        {
            if (_bytes[LastSectionStart] != 0 || _bytes[LastSectionStart + 1] != 0)
            {
                return uint.MaxValue;
            }

            uint identifier = 0;
            for (var i = IdentifierStart; i < _bytes.Length; i++)
            {
                identifier = (identifier << 8) | _bytes[i];
            }

            return identifier;
        }
    }
}
