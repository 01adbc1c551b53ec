/*
 * Read-only pairing of a sent command with the ErrorReport describing its failure, used as the
 * payload of BiSecur2Device.OnCommandSendFailed. It does not derive from EventArgs.
 */
using UTIL.StateReportHandling;

namespace SAL.BiSecur2Communication
{
    public class BiSecurErrorEventArgs
    {
        private readonly SuperBiSecur2Command _biSecur2Command;
        private readonly ErrorReport _error;

        public SuperBiSecur2Command BiSecur2Command
        {
            get { return _biSecur2Command; }
        }
    
        public ErrorReport Error
        {
            get { return _error; }
        }

        public BiSecurErrorEventArgs(SuperBiSecur2Command biSecur2Command, ErrorReport error)
        {
            _biSecur2Command = biSecur2Command;
            _error = error;
        }
    }
}
