/*
 * Logout outcome: success, a failed backup, or a failed logout.
 */
namespace Torvitec.BleApp.Core.Services
{
    public enum LogoutResult
    {
        Success,
        BackupFailure,
        LogoutFailure
    }
}
