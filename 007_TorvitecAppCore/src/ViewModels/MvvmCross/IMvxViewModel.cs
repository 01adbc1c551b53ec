namespace Torvitec.App.Core.ViewModels.MvvmCross;

/// <summary>
/// A view model that takes a navigation parameter and hands a result back when it closes.
/// </summary>
public interface IMvxViewModel<TParameter, TResult> : IMvxViewModelResult<TResult>, global::MvvmCross.ViewModels.IMvxViewModel<TParameter, TResult>
{
}
