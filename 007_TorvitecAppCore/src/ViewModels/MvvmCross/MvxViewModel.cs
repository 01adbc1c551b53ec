/*
 * Adds a typed Prepare step to a view model that also yields a TResult.
 */
namespace Torvitec.App.Core.ViewModels.MvvmCross;

public abstract class MvxViewModel<TParameter, TResult> 
    : MvxViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
{
    public abstract void Prepare(TParameter parameter);
}
