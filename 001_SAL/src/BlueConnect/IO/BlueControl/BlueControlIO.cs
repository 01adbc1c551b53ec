/*
 * Sends configuration commands to BlueControl devices and hands their notifications to a reader
 * that fills the shared cache. WriteNotification first turns the command data into a payload. It
 * then puts a header in front, made from the action, the length, the cache's current sequence
 * number and a CRC16 of that payload. A PackageWriter sends the whole under the configuration IO
 * id. The async variant runs the same synchronous write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using PAL.RemoteDevices;
using PAL.Streaming;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.Cache;
using SAL.BlueConnect.IO.BlueControl.reader;
using SAL.BlueConnect.IO.Router;
using UTIL.Cypher.Hashing;
using static SAL.BlueConnect.IO.BlueControl.BlueControlConstants;

namespace SAL.BlueConnect.IO.BlueControl
{
    /// <summary>
    /// IO service 0x03 (configuration) of BlueControl devices: notifications go to the
    /// BlueControlReader, commands are written as [action UInt16][length UInt16][sequence number]
    /// [reserve][CRC16 of the payload][payload].
    /// </summary>
    internal class BlueControlIO : IOBase
    {
        /// <summary>
        /// Built on the same cache, so what it reads is what services see when their command
        /// completes.
        /// </summary>
        private readonly BlueControlReader _reader;

        public BlueControlIO(IOCache cache) : base(cache)
        {
            _reader = new BlueControlReader(cache);
        }

        public override IOResponseState ReadPackage(RemoteDevice device, Stream inStream)
        {
            return _reader.ReadPackage(device, inStream);
        }

        public override bool WriteNotification(RemoteDevice device, NotifingStream outStream, DeviceAction action, DeviceCommand command)
        {
            // The payload comes first because the length and checksum fields need it.
            byte[] payload = Payload(action, command.DeviceCommandData);
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Only the low 16 bits of the action are sent; for example 0x00030011 is written as
            // 0x0011.
            writer.Write((ushort)((uint)action & 0xFFFF));
            // The length counts the header as well as the payload.
            writer.Write((ushort)(SIZE_COMMAND_HEADER + payload.Length));
            // The sequence number is sent as the cache holds it; it is not advanced here.
            writer.Write(cache.SequenceNumber);
            writer.Write((byte)0);
            // Only the first SIZE_CRC_CHECK_SUM bytes of the hash are written, and the CRC covers
            // the payload alone, not the header.
            writer.Write(new HashCypher(HashAlgorithm.CRC16).ComputeHash(payload), 0, SIZE_CRC_CHECK_SUM);
            writer.Write(payload);
            writer.Flush();
            new PackageWriter(outStream).Send(IORouter.IO_ID_CONFIGURATION, stream.ToArray());
            // Returns true whenever no exception was thrown.
            return true;
        }

        public override Task<bool> WriteNotificationAsync(RemoteDevice device, NotifingStream outStream, DeviceAction action, DeviceCommand command)
        {
            // The task is already complete on return, because the write ran on the caller's
            // thread.
            return Task.FromResult(WriteNotification(device, outStream, action, command));
        }

        /// <summary>
        /// The command data in the device's layout; SET_UUID sends this phone's id.
        /// </summary>
        private byte[] Payload(DeviceAction action, object data)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // For SET_UUID the phone's id precedes any command data.
            if (action == DeviceAction.BLUECONTROL_SET_UUID)
                writer.Write(cache.SmartphoneUniqueId);
            // Null data or a type not matched below adds nothing, which leaves an empty payload
            // (or only the id for SET_UUID).
            switch (data)
            {
                case Tuple<byte, short> menuValue:
                    writer.Write(menuValue.Item1);
                    writer.Write(menuValue.Item2);
                    break;
                case List<KeyValuePair<byte, short>> properties:
                    // The count is a single byte, followed by 3 bytes per property; two properties
                    // give 1 + 2 × 3 = 7 bytes.
                    writer.Write((byte)properties.Count);
                    foreach (var property in properties)
                    {
                        writer.Write(property.Key);
                        writer.Write(property.Value);
                    }
                    break;
                case List<byte> selectedProperties:
                    // The raw bytes are written with no count in front.
                    writer.Write(selectedProperties.ToArray());
                    break;
                case string text:
                    // No length or terminator follows the text, and characters outside ASCII
                    // become '?'.
                    writer.Write(Encoding.ASCII.GetBytes(text));
                    break;
                case DisplayButton button:
                    // The button value goes out as a single byte.
                    writer.Write((byte)button);
                    break;
                case uint id:
                    // A uint is written as 4 bytes, little-endian.
                    writer.Write(id);
                    break;
            }
            writer.Flush();
            return stream.ToArray();
        }
    }
}
