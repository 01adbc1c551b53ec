using MvvmCross.Commands;

namespace Torvitec.BlueControl.Core.ToBeMovedToAppCore
{
    /// <summary>
    /// An async command whose outcome is read from Result once it has run.
    /// </summary>
    public interface IAsyncCommandWithResult<TParameter, TResult> : IMvxAsyncCommand<TParameter>
    {
        TResult Result { get; }
    }
}
