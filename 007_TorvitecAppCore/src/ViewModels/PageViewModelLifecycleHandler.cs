/*
 * Keeps the per-page lifecycle state for one view model. It forwards view lifecycle events to the
 * tracer, owns a page cancellation token that is cancelled on destroy, and lazily owns a
 * collection of disposables. The generic subclass keeps the prepared parameter. On state save it
 * stores that parameter in the shared parameter cache and writes the returned id into the bundle
 * under a tag named after the view model type. On reload it reads that id back, re-prepares the
 * view model through a callback, and deletes the cache entry. Dispose releases the disposables and
 * the token source and deletes any parameter id still cached.
 */
using System.Collections.Generic;
using System.Threading;
using Torvitec.App.Core.ViewModels.Tracing;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels;

public abstract class PageViewModelLifecycleHandler : IDisposable
{
    /// <summary>
    /// The tracer is read once at construction, so setting ViewModelTracing.CurrentTracer later
    /// does not affect existing handlers.
    /// </summary>
    private readonly IViewModelTracer _viewModelTracer = ViewModelTracing.CurrentTracer;
    /// <summary>
    /// Held weakly so the handler alone does not keep the view model alive; each event is silently
    /// skipped once the target is gone.
    /// </summary>
    private readonly WeakReference<IMvxViewModel> _viewModel;

    private DisposablesCollection? _disposables;
    /// <summary>
    /// Created eagerly and set to null by Dispose; PageCancellationToken relies on that null.
    /// </summary>
    private CancellationTokenSource? _pageCancellationTokenSource = new();
    private bool _disposed;

    public abstract void SaveStateToBundle(IMvxBundle bundle);
    public abstract void ReloadFromBundle(IMvxBundle state);
		
    public static PageViewModelLifecycleHandler<object> Create(IMvxViewModel viewModel)
    {
        // For a view model without a typed parameter, the callback ignores its argument and calls
        // the parameterless Prepare.
        return new PageViewModelLifecycleHandler<object>(viewModel, _ => viewModel.Prepare());
    }

    public static PageViewModelLifecycleHandler<TParameter> Create<TParameter>(IMvxViewModel<TParameter> viewModel)
    {
        return new PageViewModelLifecycleHandler<TParameter>(viewModel, viewModel.Prepare);
    }

    protected static IParameterCache Cache => ParameterCache.Instance;
    protected string ParameterCacheTag { get; }
    protected string? CachedParameterId { get; set; }
    public ICollection<IDisposable> Disposables => _disposables ??= new DisposablesCollection(true);
    /// <summary>
    /// After Dispose the source is null, so callers get an already-cancelled token and any work
    /// they start sees cancellation at once.
    /// </summary>
    public CancellationToken PageCancellationToken => _pageCancellationTokenSource?.Token ?? new CancellationToken(canceled: true);

    protected PageViewModelLifecycleHandler(IMvxViewModel viewModel)
    {
        _viewModel = new WeakReference<IMvxViewModel>(viewModel);

        // The bundle key is the type's short name, with no namespace.
        ParameterCacheTag = viewModel.GetType().Name;
    }

    public void ViewCreated()
    {
        if (_viewModel.TryGetTarget(out var target)) _viewModelTracer.OnCreated(target);
    }

    public void ViewAppearing()
    {
        if (_viewModel.TryGetTarget(out var target)) _viewModelTracer.OnAppearing(target);
    }

    public void ViewAppeared()
    {
        if (_viewModel.TryGetTarget(out var target)) _viewModelTracer.OnAppeared(target);
    }

    public void ViewDisappearing()
    {
        if (_viewModel.TryGetTarget(out var target)) _viewModelTracer.OnDisappearing(target);
    }

    public void ViewDisappeared()
    {
        if (_viewModel.TryGetTarget(out var target)) _viewModelTracer.OnDisappeared(target);
    }

    public void ViewDestroy(bool viewFinishing = true)
    {
        if (_viewModel.TryGetTarget(out var target)) _viewModelTracer.OnDestroy(target, viewFinishing);
        // Cancels the token but does not dispose the source; Dispose does that.
        _pageCancellationTokenSource?.Cancel();
    }

    /// <summary>
    /// The flag is not read, so the finalizer and Dispose run the same cleanup.
    /// </summary>
    public void Dispose(bool disposing)
    {
        _disposables?.Dispose();
        _pageCancellationTokenSource?.Dispose();
				
        _pageCancellationTokenSource = null;

        // Removes a parameter that SaveStateToBundle stored and that no reload consumed.
        if (CachedParameterId != null)
            Cache.Delete(CachedParameterId);
    }

    ~PageViewModelLifecycleHandler()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        // The _disposed flag turns repeated Dispose calls into no-ops.
        if (!_disposed)
        {
            Dispose(true);
            _disposed = true;
        }

        GC.SuppressFinalize(this);
    }
}

public sealed class PageViewModelLifecycleHandler<TParameter> : PageViewModelLifecycleHandler
{
    private readonly Action<TParameter> _prepareCallback;
    /// <summary>
    /// Stays null until Prepare is called, and while it is null SaveStateToBundle writes nothing.
    /// </summary>
    private TParameter? _cacheableParameter;
		
    public PageViewModelLifecycleHandler(IMvxViewModel viewModel, Action<TParameter> prepareCallback)
        : base(viewModel)
    {
        _prepareCallback = prepareCallback;
    }

    /// <summary>
    /// Only records the parameter and does not run the callback; the callback is used only when
    /// state is reloaded.
    /// </summary>
    public void Prepare(TParameter parameter)
    {
        Guard.NotNull(parameter, nameof(parameter));
        _cacheableParameter = parameter;
    }

    public override void SaveStateToBundle(IMvxBundle bundle)
    {
        if (_cacheableParameter == null)
            return;

        // The id is kept so that Dispose can delete the entry if it is never reloaded.
        CachedParameterId = Cache.Store(this, _cacheableParameter);
        bundle.Data[ParameterCacheTag] = CachedParameterId;
    }

    public override void ReloadFromBundle(IMvxBundle state)
    {
        if (!state.Data.TryGetValue(ParameterCacheTag, out var cachedParameterId))
            return;

        // The type pattern does nothing when the entry is missing (null) or of another type, and
        // in that case the entry is left in the cache.
        switch (Cache.Retrieve(cachedParameterId))
        {
            case TParameter parameter:
                Prepare(parameter);
                // Re-runs the view model's own Prepare with the restored parameter, as if
                // navigation had delivered it.
                _prepareCallback(parameter);
                Cache.Delete(cachedParameterId);
                break;
        }
    }
}
