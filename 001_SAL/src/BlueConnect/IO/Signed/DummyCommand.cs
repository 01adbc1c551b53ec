/*
 * Placeholder command with code 0 and no payload, used as SignedCommandBase.Empty; serializing it
 * throws NotSupportedException.
 */
using System;
using System.IO;

namespace SAL.BlueConnect.IO.Signed {

    class DummyCommand : SignedCommandBase {

        public DummyCommand() : base(0) {}

        public override ushort GetLength() {
            return 0;
        }

        public override void fillStream(BinaryWriter streamWriter) {
            throw new NotSupportedException();
        }
    }
}
