/*
 * Tracer base whose hooks all do nothing, so subclasses override only the events they need. The
 * lifecycle handler calls one hook for each view lifecycle event, and OnDestroy also receives
 * whether the view is finishing.
 */
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels.Tracing;

public abstract class BaseViewModelTracer : IViewModelTracer
{
    public virtual void OnCreated(IMvxViewModel viewModel)
    {
    }

    public virtual void OnAppearing(IMvxViewModel viewModel)
    {
    }

    public virtual void OnAppeared(IMvxViewModel viewModel)
    {
    }

    public virtual void OnDisappearing(IMvxViewModel viewModel)
    {
    }

    public virtual void OnDisappeared(IMvxViewModel viewModel)
    {
    }

    public virtual void OnDestroy(IMvxViewModel viewModel, bool viewFinishing = true)
    {
    }
}
