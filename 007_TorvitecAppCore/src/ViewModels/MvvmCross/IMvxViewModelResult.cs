using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels.MvvmCross
{
    /// <summary>
    /// View model interface that extends fomr <see cref="IMvxViewModel"/> and provides MvvmCross view model results, i.e. closing the view afterwards.
    /// </summary>
    public interface IMvxViewModelResult<TResult> : global::MvvmCross.ViewModels.IMvxViewModelResult<TResult>
    {
        /// <summary>
        /// Completing the task closes the view. A carrying result can be passed to the owner of the task before.
        /// </summary>
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }
}
