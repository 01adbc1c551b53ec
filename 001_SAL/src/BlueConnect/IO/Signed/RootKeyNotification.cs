/*
 * Reads a root key notification made of a 16-bit root id and then SIZE_ROOT_KEY key bytes, which
 * are XORed with the cache's register key. The result becomes a RootKey for the device, with a
 * GUID built from the id, and is stored in Cache.Key. Every exit of ReadStream returns a state
 * built with false.
 */
using System;
using System.IO;
using UTIL.Helper;
using PAL.RemoteDevices;
using SAL.BlueConnect.API;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.API.Keys;

namespace SAL.BlueConnect.IO.Signed
{
    internal class RootKeyNotification : SignedNotificationBase
    {
        public RootKeyNotification(SignedNotificationType type, IOCache cache) : base(type, cache) { }

        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            // The unread bytes must be strictly more than the 2-byte id plus the key, so a stream
            // holding exactly that many is rejected.
            if (stream.Length - stream.Position <= LENGTH_PAYLOAD)
                return new IOResponseState(false);

            BinaryReader reader = new BinaryReader(stream);

            RootId = reader.ReadUInt16();
            RootKey = reader.ReadBytes((int)SignedIOConstants.SIZE_ROOT_KEY);

            // The XOR needs both arrays to be the same length.
            if (RootKey.Length != Cache.RegisterKey.Length)
                return new IOResponseState(false);

            UTIL.Helper.ByteArrayHelper.XOR(RootKey, Cache.RegisterKey);

            RootKey rootKey = new RootKey(new KeyInfo { Device = device.Id, DeviceSerialNo = "" },
                                          KeyIdToGuid(),
                                          DateTime.Now,
                                          RootKey,
                                          RootId);

            Cache.Key = new Tuple<Guid, AuthenticationKey>(device.Id, rootKey);

            return new IOResponseState(false);
        }

        private Guid KeyIdToGuid()
        {
            // The root id's BitConverter bytes fill the last two of sixteen zero bytes; on
            // little-endian, id 0x0102 puts 0x02 at index 14 and 0x01 at index 15.
            byte[] guid = new byte[16];
            BitConverter.GetBytes(RootId).CopyTo(guid, 14);
            return new Guid(guid);
        }

        private static readonly uint LENGTH_PAYLOAD = 2 + SignedIOConstants.SIZE_ROOT_KEY;

        public ushort RootId { get; private set; }
        public byte[] RootKey { get; private set; }
    }
}
