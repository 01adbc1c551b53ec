/*
 * Routes signed-protocol I/O to a SignedReader for incoming packages and a SignedWriter for
 * outgoing notifications. Both are built around the one IOCache passed in, and the reader stores
 * each received challenge there.
 */
using System.IO;
using System.Threading.Tasks;
using PAL.RemoteDevices;
using PAL.Streaming;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.Cache;

namespace SAL.BlueConnect.IO.Signed {

    class SignedIO : IOBase {

        private SignedReader reader;
        private SignedWriter writer;
        /// <summary>
        /// The reader and writer are created once per SignedIO and reused for every call.
        /// </summary>
        public SignedIO( IOCache cache ) : base( cache ) {

            this.reader = new SignedReader( cache );
            this.writer = new SignedWriter( cache );
        }

        public override bool WriteNotification( RemoteDevice device, NotifingStream outStream, DeviceAction action, DeviceCommand command ) {
            return writer.WriteNotification( device, outStream, action, command );
        }

        public override IOResponseState ReadPackage( RemoteDevice device, Stream inStream ) {
            return reader.ReadPackage( device, inStream );
        }
        public override async Task<bool> WriteNotificationAsync( RemoteDevice device, NotifingStream outStream, DeviceAction action, DeviceCommand command ) {
            return await Task.Run( () => {
                return false; // not implemented yet. Don't use async stuffs
            } );
        }
    }
}
