/*
 * Receives view model lifecycle callbacks from creation, through appearing and disappearing, to
 * destruction; the viewFinishing flag of OnDestroy defaults to true.
 */
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels.Tracing
{
    /// <summary>
    /// Tracer for view model's lifecycle.
    /// </summary>
    public interface IViewModelTracer
    {
        void OnCreated(IMvxViewModel viewModel);
        void OnAppearing(IMvxViewModel viewModel);
        void OnAppeared(IMvxViewModel viewModel);
        void OnDisappearing(IMvxViewModel viewModel);
        void OnDisappeared(IMvxViewModel viewModel);
        void OnDestroy(IMvxViewModel viewModel, bool viewFinishing = true);
    }
}
