/*
 * Handles key-blocking notifications for root, user and one-time keys. ReadStream builds a key
 * Guid from the key fields that follow in the stream, choosing the fields by the notification
 * Type. It then removes that key for the device from the shared IOCache. A payload of 8 bytes or
 * fewer is reported as successful without touching the cache.
 */
namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    using System;
    using System.IO;

    using API.Keys;
    using Cache;
    using PAL.RemoteDevices;

    /// <summary>
    /// Notification Handler used for Key-Blockage Notification
    /// This includes Root Key, User Key and the One Time Keys
    /// </summary>
    internal class BlockKeyNotification : SignedNotificationBase
    {
        private static uint LENGTH_PAYLOAD = 8;

        public ushort RootState { get; private set; }

        public BlockKeyNotification(SignedNotificationType type, IOCache cache)
            : base(type, cache)
        { }
        
        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            // At least 9 unread bytes are needed. With exactly 8 left, the handler still reports
            // success but deletes nothing.
            if (stream.Length - stream.Position <= LENGTH_PAYLOAD)
            {
                return new IOResponseState(true);
            }

            BinaryReader reader = new BinaryReader(stream);

            // A root key uses only this 2-byte id. A user key adds a type byte (3 bytes in total),
            // and a one-time key adds the type byte and a 2-byte instance id (5 bytes).
            // BinaryReader reads each multi-byte field little-endian.
            ushort KeyId = reader.ReadUInt16();
            Guid identifier = Guid.Empty;

            switch (Type)
            {
                case SignedNotificationType.BLOCK_ROOT:
                    identifier = RootKey.KeyIdToGuid(KeyId);
                    break;
                case SignedNotificationType.BLOCK_USER:
                    {
                        byte KeyType = reader.ReadByte();
                        identifier = UserKey.KeyIdsToGuid(KeyId, KeyType);
                    }
                    break;
                case SignedNotificationType.BLOCK_OTK:
                    {
                        byte KeyType = reader.ReadByte();
                        ushort InstanceId = reader.ReadUInt16();
                        identifier = OneTimeKey.KeyIdsToGuid(KeyId, KeyType, InstanceId);
                    }
                    break;
                default:
                    break;
            }

            Cache.DeleteKey(device.Id, identifier);

            return new IOResponseState(true);
        }
    }
}
