/*
 * Writes a list of settings as one count byte followed, for each setting, by a one-byte id and a
 * two-byte little-endian value.
 */
using System.Collections.Generic;
using System.IO;

namespace SAL.BlueConnect.IO.Signed {
    internal class PropertyListCmd : SignedCommandBase {
        public List<KeyValuePair<byte, short>> Settings = new List<KeyValuePair<byte, short>>();

        //Each Setting contains 1 Byte ID and 2 Byte Value
        private ushort _groupSize = 3;
        //Each Stream has to contain 1 Byte GroupCount 
        private ushort _additionalField = 1;

        public PropertyListCmd( ushort command, params KeyValuePair<byte, short>[] settings ) : base( command ) {
            // A null params array leaves Settings empty, so the payload is the single count byte
            // 0.
            if ( settings == null ) return;
            foreach ( var setting in settings ) {
                Settings.Add( setting );
            }
        }

        public override ushort GetLength() {
            if ( Settings == null ) return 0;
            // Example: two settings give 2 * 3 + 1 = 7 bytes, matching what fillStream writes.
            return (ushort) ( ( Settings.Count * _groupSize ) + _additionalField );
        }

        public override void fillStream( BinaryWriter streamWriter ) {
            streamWriter.Write( (byte) Settings.Count );
            foreach ( var setting in Settings ) {
                streamWriter.Write( setting.Key );
                streamWriter.Write( setting.Value );
            }
        }
    }
}
