using MvvmCross.Plugin.Messenger;

namespace Torvitec.App.Core.Messages
{
    /// <summary>
    /// Published when the app goes to the background.
    /// </summary>
    public class ApplicationPausedMessage : MvxMessage
    {
        public ApplicationPausedMessage(object sender) : base(sender)
        {
        }
    }
}
