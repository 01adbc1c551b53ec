/*
 * An asynchronous yes/no disconnect prompt, told whether a failure forces the disconnect.
 */
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Connection.Dialogs
{
    public interface IConfirmDisconnectDialog
    {
        Task<bool> ConfirmAsync(bool forcedDisconnectAfterFailure);
    }
}
