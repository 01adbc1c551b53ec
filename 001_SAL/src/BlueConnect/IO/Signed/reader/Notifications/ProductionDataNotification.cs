namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    using System;
    using System.IO;
    using System.Text;

    using Cache;
    using PAL.RemoteDevices;

    /// <summary>
    /// Notification-Handler for Production Data
    /// This notification is used to send Production Data: product member number, mechanical specification, driving model,
    /// device UID, parts list version and EE-GroupNumber (12 bytes) to Cache-handling.
    /// </summary>
    internal class ProductionDataNotification : SignedNotificationBase
    {
        private const int EE_GROUP_NUMBER_LENGTH = 12;

        internal ProductionDataNotification(SignedNotificationType type, IOCache cache)
            : base(type, cache)
        { }
        
        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            var reader = new BinaryReader(stream);
            if (stream.Length > stream.Length - stream.Position)
            {
                // The layout is little-endian: a 2-byte member number, two single bytes, a 4-byte
                // UID, a 2-byte parts list version, then 12 ASCII bytes, 22 bytes in all.
                ushort productMemberNumber = reader.ReadUInt16();
                byte mechanicalSpecification = reader.ReadByte();
                byte drivingModel = reader.ReadByte();
                uint deviceUID = reader.ReadUInt32();                   // Product Identification aka. serialnumber
                ushort partsListVersion = reader.ReadUInt16();
                // At the end of the stream ReadBytes returns fewer than 12 bytes instead of
                // throwing, while the numeric reads above throw EndOfStreamException.
                byte[] readingBytes = reader.ReadBytes(EE_GROUP_NUMBER_LENGTH);
                string eeGroupNumber = Encoding.ASCII.GetString(readingBytes);

                // The tuple items follow the read order.
                Cache.ProductionData = new Tuple<ushort, byte, byte, uint, ushort, string>(productMemberNumber, mechanicalSpecification, drivingModel, deviceUID, partsListVersion, eeGroupNumber);
            }

            return new IOResponseState(true);
        }
    }
}
