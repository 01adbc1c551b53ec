using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;

namespace Torvitec.App.Core.Messages
{
    /// <summary>
    /// Base of the app's messenger messages.
    /// </summary>
    public abstract class BaseMessage : MvxMessage
    {
        protected BaseMessage(object sender) : base(sender)
        {
        }
    }

    /// <summary>
    /// A message whose publisher awaits <see cref="Completion"/> until the subscriber handling it
    /// calls <see cref="Complete"/>.
    /// </summary>
    public abstract class BaseAwaitableMessage : BaseMessage
    {
        private readonly TaskCompletionSource<CompletionState> _completion =
            new TaskCompletionSource<CompletionState>(TaskCreationOptions.RunContinuationsAsynchronously);

        protected BaseAwaitableMessage(object sender) : base(sender)
        {
        }

        public Task<CompletionState> Completion => _completion.Task;

        /// <summary>
        /// Only the first call sets the state.
        /// </summary>
        public void Complete(CompletionState state) => _completion.TrySetResult(state);
    }

    /// <summary>
    /// Published when the app comes back to the foreground.
    /// </summary>
    public class ApplicationResumedMessage : MvxMessage
    {
        public ApplicationResumedMessage(object sender) : base(sender)
        {
        }
    }
}
