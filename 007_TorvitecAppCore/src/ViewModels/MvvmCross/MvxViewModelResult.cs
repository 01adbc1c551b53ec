/*
 * Cancels a still-pending close completion source when the view is finishing, so anything awaiting
 * its task sees cancellation rather than a task that never ends; the MvvmCross base teardown then
 * runs.
 */
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels.MvvmCross;

public abstract class MvxViewModelResult<TResult> : MvxViewModel, IMvxViewModelResult<TResult>
{
    public TaskCompletionSource<object>? CloseCompletionSource { get; set; }

    public override void ViewDestroy(bool viewFinishing = true)
    {
        if (viewFinishing
            && CloseCompletionSource != null
            && !CloseCompletionSource.Task.IsCompleted
            && !CloseCompletionSource.Task.IsFaulted)
        {
            // TrySetCanceled does nothing if the task was completed between the checks and this
            // call.
            CloseCompletionSource.TrySetCanceled();
        }

        base.ViewDestroy(viewFinishing);
    }
}
