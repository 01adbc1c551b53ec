using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Commands;

namespace Torvitec.App.Core.Commands
{
    /// <summary>
    /// Represents a command that doesn't require parameters
    /// to be executed asynchronously.
    /// </summary>
    public abstract class AsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommand"/> class.
        /// </summary>
        protected AsyncCommand()
            : base(false)
        {
        }

        /// <summary>
        /// Executes the command asynchronous.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The task.</returns>
        public Task ExecuteAsync(object parameter = null)
        {
            // The parameter defaults to null so callers can invoke the command without arguments.
            // Both this call and the constructor pass false to the MvvmCross base.
            return base.ExecuteAsync(parameter, false);
        }
    }
}
