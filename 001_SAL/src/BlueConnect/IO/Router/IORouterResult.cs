/*
 * The outcome of an I/O routing attempt: success or the cause of failure.
 */
namespace SAL.BlueConnect.IO.Router
{
    public enum IORouterResult
    {
        SUCCESS,
        FAILED_TO_CONNECT,
        FAILED_TO_SEND,
        FAILED_REC_TIMEOUT,
        FAILED_ACTION_SEQ,
        DISCONNECT
    }
}
