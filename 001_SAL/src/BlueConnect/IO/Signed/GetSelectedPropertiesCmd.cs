/*
 * Requests selected properties by writing one byte per property id, padding the list with 0xFF
 * until it holds at least four entries.
 */
using System.Collections.Generic;
using System.IO;

namespace SAL.BlueConnect.IO.Signed {
    internal class GetSelectedPropertiesCmd : SignedCommandBase {
        public List<byte> SelectedProperties = new List<byte>();

        public GetSelectedPropertiesCmd( ushort command, List<byte> selectedDeviceProperties) : base( command ) {
            // The caller's list is copied, so later changes to it do not alter this command.
            SelectedProperties.Clear();
            foreach(var prop in selectedDeviceProperties) {
                SelectedProperties.Add(prop);
            }
            // Example: ids [3, 7] become [3, 7, 0xFF, 0xFF] and GetLength returns 4; five or more
            // ids are sent unpadded.
            if(SelectedProperties.Count < 4) {
                var FillBytes = 4 - SelectedProperties.Count;
                // Fill Up with 0xFF
                for (var i = 0; i < FillBytes; i++ ) {
                    SelectedProperties.Add((0xFF));
                }
            }
        }

        public override void fillStream( BinaryWriter streamWriter ) {
            foreach(var prop in SelectedProperties) {
                streamWriter.Write( prop );
            }
        }

        public override ushort GetLength() {
            return (ushort) ( SelectedProperties.Count * 1 );
        }
    }
}
