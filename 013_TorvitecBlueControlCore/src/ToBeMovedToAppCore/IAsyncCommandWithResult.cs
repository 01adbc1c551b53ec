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

namespace Torvitec.BlueControl.Core.ToBeMovedToAppCore
{
    /// <summary>
    /// A command whose outcome is read from Result once it has run, whatever its parameter.
    /// </summary>
    public interface IAsyncCommandWithResult<TResult> : IAsyncCommandWithResult<object, TResult>
    {
    }
}
