/*
 * Outcomes of an external command: success, a failed send, or a device not found.
 */
namespace Torvitec.BleApp.Core.ExternalCommandStatemachine
{
    public enum ExternalCommandResult
    {
        SUCCESS,
        FAILED_TO_SEND,
        DEVICE_NOT_FOUND,
    }
}
