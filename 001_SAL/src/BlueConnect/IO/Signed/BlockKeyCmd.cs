/*
 * Serializes a block-key command payload: a single zero byte followed by the key's block
 * information, so GetLength reports one plus that array's length.
 */
using System.IO;
using SAL.BlueConnect.API.Keys;

namespace SAL.BlueConnect.IO.Signed
{
	class BlockKeyCmd : SignedCommandBase
	{
        public static readonly ushort CMD_SIZE = 3;

        private readonly AuthenticationKey _key;

		public BlockKeyCmd( ushort command, AuthenticationKey key ) : base( command ) {
            _key = key;
		}

        public override ushort GetLength() {
            return (ushort) ( 1 + _key.GetBlockInformation().Length );
        }

        public override void fillStream( BinaryWriter streamWriter ) {
			streamWriter.Write ((byte)0);
            streamWriter.Write (_key.GetBlockInformation());
		}
	}
}
