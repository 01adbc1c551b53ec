/*
 * Command with only a header and signature and no payload bytes, so Serialize yields 6 + 0 + 32 =
 * 38 bytes.
 */
using System.IO;

namespace SAL.BlueConnect.IO.Signed {

    internal class EmptyCmd : SignedCommandBase {
        public EmptyCmd( ushort command ) : base( command ) {
        }

        public override ushort GetLength() {
            return 0;
        }

        public override void fillStream( BinaryWriter streamWriter ) {
        }
    }
}
