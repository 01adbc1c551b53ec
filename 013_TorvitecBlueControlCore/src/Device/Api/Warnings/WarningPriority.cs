/*
 * Two warning priorities: errors and plain messages.
 */
namespace Torvitec.BlueControl.Core.Device.Api.Warnings
{
    public enum WarningPriority
    {
        Error,
        Message
    }
}
