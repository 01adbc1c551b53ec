/*
 * Base class for signed commands. Serialize writes a six-byte header (root id, command code, total
 * length), then the subclass payload from fillStream, then a keyed hash computed over all bytes
 * written so far together with the challenge. Each subclass must make GetLength equal the number
 * of bytes fillStream writes, because the length field is computed before the payload exists.
 */
using System.IO;
using SAL.BlueConnect.Helper;
using static SAL.BlueConnect.IO.Signed.SignedIOConstants;

namespace SAL.BlueConnect.IO.Signed {

    abstract class SignedCommandBase {
        public ushort RootId;
        public ushort Command;

        public static readonly SignedCommandBase Empty = new DummyCommand();

        public SignedCommandBase( ushort command ) {
            this.Command = command;
        }

        public byte[] Serialize( byte[] key, byte[] challenge ) {
            var memoryStream = new MemoryStream();
            var streamWriter = new BinaryWriter (memoryStream);
            // Example: a 17-byte payload gives a length of 6 + 17 + 32 = 55.
            uint length = SIZE_COMMAND_HEADER + GetLength() + SIZE_SIGNATURE;

            streamWriter.Write(RootId);
            streamWriter.Write(Command);
            streamWriter.Write((ushort)length);
            fillStream(streamWriter);
            writeSignature(streamWriter, key, challenge);
            memoryStream.Position = 0;

            var bytes = new byte[memoryStream.Length];
            memoryStream.Read (bytes, 0, (int)memoryStream.Length);
            return bytes;
        }

        private void writeSignature(BinaryWriter writer, byte[] key, byte[] challenge) {
            byte[] message = readMessage(writer);
            var hash = SalCypher.GenerateStandardHMAC (key, message, challenge);
            writer.Write (hash);
        }

        private byte[] readMessage(BinaryWriter writer) {
            var stream = writer.BaseStream;
            // The position is restored so the hash is appended after the payload instead of
            // overwriting the start of the stream.
            var pos = stream.Position;
            stream.Position = 0;
            byte[] message = new byte[stream.Length];
            stream.Read (message, 0, (int)stream.Length);
            stream.Position = pos;
            return message;
        }

        public abstract void    fillStream( BinaryWriter streamWriter );
        public abstract ushort  GetLength();
    }
}
