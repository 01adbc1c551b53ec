/*
 * Base for pages that return a TResult and take no navigation parameter. Each view lifecycle
 * override notifies the lifecycle handler first and then the MvvmCross base. ViewAppearing also
 * reports a screen visit under the type's name when an analysis service is registered. ViewDestroy
 * cancels the page token, tells the extended navigation service that this type closed, and then
 * lets the base cancel any pending close result. Nothing here calls the handler's Prepare, so the
 * handler's save step stores nothing for these pages.
 */
using System.Collections.Generic;
using System.Threading;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels.MvvmCross;
using Torvitec.App.Core.Navigation;
using MvvmCross;

namespace Torvitec.App.Core.ViewModels;

public abstract class PageViewModelWithResult<TResult> : MvxViewModelResult<TResult>, IDisposable, ITitled
{
    protected readonly IDataAnalysisService _dataAnalysisService;
    private readonly PageViewModelLifecycleHandler _lifecycleHandler;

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

    protected PageViewModelWithResult()
    {
        // TryResolve leaves the field null when no service is registered, hence the
        // null-conditional call in ViewAppearing.
        Mvx.IoCProvider.TryResolve(out _dataAnalysisService);
        // Passing this from the constructor is enough because the handler keeps only a weak
        // reference.
        _lifecycleHandler = PageViewModelLifecycleHandler.Create(this);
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
        // Uses Resolve rather than TryResolve, so the navigation service has to be registered by
        // the time a page is destroyed.
        Mvx.IoCProvider.Resolve<IMvxExtendedNavigationService>().NotifyClose(GetType());
        base.ViewDestroy(viewFinishing);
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

    /// <summary>
    /// Overrides should call this base so that the handler's cleanup still runs.
    /// </summary>
    protected virtual void Dispose(bool disposing) => _lifecycleHandler.Dispose(disposing);

    ~PageViewModelWithResult()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        if (!_disposed)
        {
            // The handler's own Dispose runs first, so a derived Dispose(bool) override runs after
            // the handler has already cleaned up.
            _lifecycleHandler.Dispose();

            Dispose(true);
            _disposed = true;
        }

        GC.SuppressFinalize(this);
    }
}
