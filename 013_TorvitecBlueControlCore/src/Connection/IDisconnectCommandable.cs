/*
 * Exposes an asynchronous MvvmCross disconnect command.
 */
using MvvmCross.Commands;

namespace Torvitec.BlueControl.Core.Connection
{
    public interface IDisconnectCommandable
    {
        IMvxAsyncCommand DisconnectCommand { get; }
    }
}
