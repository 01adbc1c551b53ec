/*
 * Base class for pages that take no navigation parameter. Each MvvmCross view lifecycle callback
 * is passed to a PageViewModelLifecycleHandler before the base implementation runs. The handler
 * also supplies the Disposables collection and a page cancellation token. When the view appears, a
 * screen visit is recorded if an analysis service is registered; when it is destroyed, the
 * extended navigation service is told which page type closed.
 */
using System;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Threading;
using Torvitec.App.Core.Navigation;
using System.Collections.Generic;
using MvvmCross;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models;

namespace Torvitec.App.Core.ViewModels
{
    /// <inheritdoc />
    /// <summary>
    /// Defines the page view model without a parameter.
    /// </summary>
    /// <seealso cref="PageViewModel{TParameter}" />
    public abstract class PageViewModel : MvxViewModel, IDisposable, ITitled
    {

        #region Fields

        private string _title = string.Empty;
        private string _caption = string.Empty;

        /// <summary>
        /// Stays null when no IDataAnalysisService is registered, which is why ViewAppearing uses a
        /// null-conditional call.
        /// </summary>
        protected readonly IDataAnalysisService _dataAnalysisService;

        private readonly PageViewModelLifecycleHandler _lifecycleHandler;


        #endregion Fields

        #region Properties

        public string Title
        {
            get { return _title; }
            protected set { SetProperty(ref _title, value); }
        }

        public string Caption
        {
            get { return _caption; }
            protected set { SetProperty(ref _caption, value); }
        }

        /// <summary>
        /// Items added here are held by the lifecycle handler rather than by this class.
        /// </summary>
        public ICollection<IDisposable> Disposables
        {
            get { return _lifecycleHandler.Disposables; }
        }

        protected CancellationToken PageCancellationToken => _lifecycleHandler.PageCancellationToken;

        #endregion Properties

        #region Constructor

        protected PageViewModel()
        {
            // Taken from the global container where the app registers one (the first app does).
            Mvx.IoCProvider.TryResolve(out _dataAnalysisService);
            _lifecycleHandler = PageViewModelLifecycleHandler.Create(this);
        }

        #endregion Constructor

        #region Methods

        public override void ViewCreated()
        {
            _lifecycleHandler.ViewCreated();
            base.ViewCreated();
        }

        public override void ViewAppearing()
        {
            _lifecycleHandler.ViewAppearing();
            base.ViewAppearing();

            // Records the concrete subclass name, for example FaqListViewModel, not PageViewModel.
            _dataAnalysisService?.CollectScreenVisit(GetType().Name);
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

            // Resolved from the global container at destroy time; unlike TryResolve, Resolve
            // throws when nothing is registered.
            var navigationService = Mvx.IoCProvider.Resolve<IMvxExtendedNavigationService>();
            navigationService.NotifyClose(GetType());

            base.ViewDestroy(viewFinishing);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // State saving and reloading run the base class first and the handler second, the
            // reverse of the view callbacks above.
            base.SaveStateToBundle(bundle);
            _lifecycleHandler.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            _lifecycleHandler.ReloadFromBundle(state);
        }

        #region IDisposable Support

        private bool _disposed;

        protected virtual void Dispose(bool disposing)
        {
            _lifecycleHandler.Dispose(disposing);
        }

        /// <summary>
        /// Runs only when Dispose() has not suppressed finalization, and passes false on to the
        /// handler.
        /// </summary>
        ~PageViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// The _disposed flag lets repeated calls reach the handler only once, while finalization
        /// is suppressed on every call. The handler receives both its parameterless Dispose and,
        /// through Dispose(true), its Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _lifecycleHandler.Dispose();
                Dispose(true);
                _disposed = true;
            }
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support

        #endregion Methods
    }
}
