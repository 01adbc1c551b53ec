/*
 * Base for pages that take a TParameter and return a TResult. Lifecycle events go to the lifecycle
 * handler before the MvvmCross base, and ViewAppearing also reports a screen visit when an
 * analysis service is registered. Prepare hands the parameter to the handler, which rejects null.
 * When state is saved the handler caches the parameter. When state is reloaded the handler calls
 * this view model's Prepare again through the interface callback, so a subclass restores itself
 * the same way it is first prepared. ViewDestroy cancels the page token, tells the extended
 * navigation service this type closed, and lets the base cancel a pending close result.
 */
using System.Collections.Generic;
using System.Threading;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels.MvvmCross;
using Torvitec.App.Core.Navigation;
using MvvmCross;

namespace Torvitec.App.Core.ViewModels;

public abstract class PageViewModel<TParameter, TResult> : MvxViewModel<TParameter, TResult>, IDisposable, ITitled
{
    protected readonly IDataAnalysisService _dataAnalysisService;
    private readonly PageViewModelLifecycleHandler<TParameter> _lifecycleHandler;

    private bool _disposed;

    private string _title = string.Empty;
    private string _caption = string.Empty;

    public string Title
    {
        get => _title;
        protected set => SetProperty(ref _title, value);
    }

    public string Caption
    {
        get => _caption;
        protected set => SetProperty(ref _caption, value);
    }
	
    public ICollection<IDisposable> Disposables => _lifecycleHandler.Disposables;
    protected CancellationToken PageCancellationToken => _lifecycleHandler.PageCancellationToken;

    protected PageViewModel()
    {
        Mvx.IoCProvider.TryResolve(out _dataAnalysisService);
        // The typed Create binds the callback to this view model's Prepare(TParameter), which
        // dispatches to a subclass override.
        _lifecycleHandler = PageViewModelLifecycleHandler.Create<TParameter>(this);
    }

    public override void ViewCreated()
    {
        _lifecycleHandler.ViewCreated();
        base.ViewCreated();
    }

    public override void ViewAppearing()
    {
        _dataAnalysisService?.CollectScreenVisit(GetType().Name);
        _lifecycleHandler.ViewAppearing();
        base.ViewAppearing();
    }

    public override void ViewAppeared()
    {
        _lifecycleHandler.ViewAppeared();
        base.ViewAppeared();
    }

    public override void ViewDisappearing()
    {
        _lifecycleHandler.ViewDisappearing();
        base.ViewDisappearing();
    }

    public override void ViewDisappeared()
    {
        _lifecycleHandler.ViewDisappeared();
        base.ViewDisappeared();
    }

    public override void ViewDestroy(bool viewFinishing = true)
    {
        _lifecycleHandler.ViewDestroy(viewFinishing);
        // Uses Resolve, so the navigation service has to be registered when the page is destroyed.
        Mvx.IoCProvider.Resolve<IMvxExtendedNavigationService>().NotifyClose(GetType());
        base.ViewDestroy(viewFinishing);
    }

    /// <summary>
    /// Subclasses that override this should call base.Prepare, or their parameter is not cached and
    /// cannot be restored.
    /// </summary>
    public override void Prepare(TParameter parameter)
    {
        _lifecycleHandler.Prepare(parameter);
    }

    protected override void SaveStateToBundle(global::MvvmCross.ViewModels.IMvxBundle bundle)
    {
        base.SaveStateToBundle(bundle);
        _lifecycleHandler.SaveStateToBundle(bundle);
    }

    protected override void ReloadFromBundle(global::MvvmCross.ViewModels.IMvxBundle state)
    {
        base.ReloadFromBundle(state);
        _lifecycleHandler.ReloadFromBundle(state);
    }

    protected virtual void Dispose(bool disposing) => _lifecycleHandler.Dispose(disposing);

    ~PageViewModel()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        if (!_disposed)
        {
            // The handler cleans up before Dispose(true), so a derived override sees an
            // already-disposed handler.
            _lifecycleHandler.Dispose();

            Dispose(true);
            _disposed = true;
        }

        GC.SuppressFinalize(this);
    }
}
