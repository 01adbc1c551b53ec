/*
 * Carries only its sender; the type itself signals that teaching a device succeeded.
 */
using Torvitec.App.Core.Messages;

namespace Torvitec.BleApp.Core.Messages
{
    public class TeachingDeviceSucceededMessage : BaseMessage
    {
        public TeachingDeviceSucceededMessage(object sender) : base(sender)
        {
        }
    }
}
