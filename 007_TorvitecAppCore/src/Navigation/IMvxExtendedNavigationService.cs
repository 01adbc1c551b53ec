using Torvitec.App.Core.ViewModels.MvvmCross;
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.Navigation
{
    /// <summary>
    /// Extended facility to navigate using <see cref="IMvxViewModel"/>s.
    /// </summary>
    public interface IMvxExtendedNavigationService : IMvxNavigationService
    {
        /// <summary>
        /// Notifies the underlying close completion source.
        /// </summary>
        /// <param name="viewModelType">Type of the view model whose close completion source shall be triggered. It must inherit <see cref="ViewModels.MvvmCross.IMvxViewModelResult{TResult}" />.</param>
        void NotifyClose(Type viewModelType);

        /// <summary>
        /// Closes and deregisters the given view model issuing the given result.
        /// </summary>
        /// <typeparam name="TResult">Type of the result.</typeparam>
        /// <param name="viewModel">The view model that should be closed.</param>
        /// <param name="result">The result triggered in the view model.</param>
        /// <param name="cancellationToken">This cancellation token can be used to cancel the asynchronously requested closing. This can be handy if long calculations or transactions depend on the to be closed view model's display.</param>
        /// <returns>Task indicating whether the close was successful.</returns>
        Task<bool> Close<TResult>(ViewModels.MvvmCross.IMvxViewModelResult<TResult> viewModel, TResult result,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Performs navigation to the given view model, awaiting its completion source that expresses to close itself again.
        /// </summary>
        /// <param name="presentationBundle">This bundle determines the platform-specific display/presentation for the concrete view. When it is not set, the corresponding channel to inform about the result will not be initialized.</param>
        /// <typeparam name="TViewModel">Type of the view model to be navigated to. It must inherit <see cref="ViewModels.MvvmCross.IMvxViewModelResult{TResult}" />.</typeparam>
        /// <typeparam name="TResult">Type of the result that is expected from the navigation with the given parameter.</typeparam>
        /// <param name="cancellationToken">This cancellation token can be used to cancel the asynchronously requested closing. This can be handy if long calculations or transactions depend on the to be closed view model's display.</param>
        /// <returns>The result that the navigated view model has expressed while closing itself.</returns>
        Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null,
            CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : ViewModels.MvvmCross.IMvxViewModelResult<TResult> where TResult : class;

        /// <summary>
        /// Performs navigation to the given view model with the given parameter, awaiting its completion source that expresses to close itself again.
        /// </summary>
        /// <param name="viewModel">The view model to be navigated to.</param>
        /// <param name="param">The parameter to construct the to be navigated view model.</param>
        /// <param name="presentationBundle">This bundle determines the platform-specific display/presentation for the concrete view. When it is not set, the corresponding channel to inform about the result will not be initialized.</param>
        /// <typeparam name="TParameter">Type of the parameter to be passed to the to be navigated view model.</typeparam>
        /// <typeparam name="TResult">Type of the result that is expected from the navigation with the given parameter.</typeparam>
        /// <param name="cancellationToken">This cancellation token can be used to cancel the asynchronously requested closing. This can be handy if long calculations or transactions depend on the to be closed view model's display.</param>
        /// <returns>The result that the navigated view model has expressed while closing itself.</returns>
        Task<TResult> NavigateWithParamAndResult<TParameter, TResult>(ViewModels.MvvmCross.IMvxViewModel<TParameter, TResult> viewModel, TParameter param,
            IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
            where TResult : class;

        /// <summary>
        /// Performs navigation to an instance of the given view model type with the supplied parameter. The view model type is resolvable from the Mvx.IoCProvider property.
        /// Only this service knows which matching view has been registered in the navigation dictionary for the concrete type of the given view model. 
        /// Therefore counterpart properties or methods must exist to outsource that information into the crafting of the concrete implementing services.
        /// Final, resulting implementations are: <see cref="MvxAndroidNavigationService"/>, <see cref="MvxIosNavigationService"/>, <see cref="MvxUwpNavigationService"/>.
        /// </summary>
        /// <param name="param">The parameter to construct the to be navigated view model.</param>
        /// <param name="presentationBundle">This bundle determines the platform-specific display/presentation for the concrete view. When it is not set, the corresponding channel to inform about the result will not be initialized.</param>
        /// <typeparam name="TViewModel">Type of the view model to be navigated to. It must inherit <see cref="ViewModels.MvvmCross.IMvxViewModelResult{TResult}" />.</typeparam>
        /// <typeparam name="TParameter">Type of the parameter to be passed to the to be navigated view model.</typeparam>
        /// <typeparam name="TResult">Type of the result that is expected from the navigation with the given parameter.</typeparam>
        /// <returns>The result that the navigated view model has expressed while closing itself.</returns>
        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null,
            CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : ViewModels.MvvmCross.IMvxViewModel<TParameter, TResult>;
    }
}
