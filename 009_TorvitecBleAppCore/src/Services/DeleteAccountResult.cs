/*
 * Outcomes of an account deletion: success, cancellation, or one of three kinds of failure.
 */
namespace Torvitec.BleApp.Core.Services
{
    public enum DeleteAccountResult
    {
        Success,
        DeletionFailure,
        DataDeletionFailure,
        WrongEmailFailure,
        DeletionCanceled
    }
}
