using Torvitec.Core;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.ViewModels;

namespace Torvitec.BlueControl.Core.Extensions.MvvmCross.ViewModels
{
    /// <summary>
    /// Typed wrappers over the locator that return the view model already cast to the requested
    /// type.
    /// </summary>
    public static class MvxViewModelLocatorExtensions
    {
        /// <summary>
        /// Creates a view model and passes an optional bundle
        /// </summary>
        /// <param name="locator">Specific locator</param>
        /// <param name="parameterValues">Optional parameter values</param>
        /// <param name="savedState">Optional view state</param>
        /// <param name="navigationArgs">Optional navigation args</param>
        /// <typeparam name="TViewModel">Generic parameter</typeparam>
        /// <returns>An already initialized view model</returns>
        public static TViewModel Load<TViewModel>(this IMvxViewModelLocator locator,
            IMvxBundle parameterValues = null, IMvxBundle savedState = null, IMvxNavigateEventArgs navigationArgs = null)
            where TViewModel : IMvxViewModel
        {
            Guard.NotNull(locator, nameof(locator));
            // The cast throws if the locator returns an object of another type.
            return (TViewModel)locator.Load(typeof(TViewModel), parameterValues, savedState, navigationArgs);
        }

        /// <summary>
        /// Creates a view model and passes a generic bundle
        /// </summary>
        /// <param name="locator">Specific locator</param>
        /// <param name="param">Generic parameter</param>
        /// <param name="parameterValues">Optional parameter values</param>
        /// <param name="savedState">Optional view state</param>
        /// <param name="navigationArgs">Optional navigation args</param>
        /// <typeparam name="TViewModel">Generic parameter</typeparam>
        /// <typeparam name="TParameter">Generic parameter type</typeparam>
        /// <returns>An already initialized view model</returns>
        public static TViewModel Load<TViewModel, TParameter>(this IMvxViewModelLocator locator, TParameter param,
            IMvxBundle parameterValues = null, IMvxBundle savedState = null, IMvxNavigateEventArgs navigationArgs = null)
            where TViewModel : IMvxViewModel<TParameter>
        {
            Guard.NotNull(locator, nameof(locator));
            // The parameter is passed to the view model as it is loaded, so it comes back already
            // prepared with that value.
            return (TViewModel)locator.Load(typeof(TViewModel), param, parameterValues, savedState, navigationArgs);
        }
    }
}
