/*
 * Base class for pages that receive a TParameter during navigation, mirroring PageViewModel.
 * Lifecycle callbacks and state saving are forwarded to a
 * PageViewModelLifecycleHandler<TParameter>, which also supplies the Disposables collection and
 * the page cancellation token. Prepare hands the parameter to that handler, so subclasses that
 * override Prepare call base.Prepare(parameter) to keep the handler informed. Screen visits are
 * reported when the page appears, and its closing is announced to the navigation service when it
 * is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Navigation;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels
{
    /// <summary>
    /// Defines the page view model with an object as parameter type.
    /// </summary>
    /// <seealso cref="PageViewModel" />
    public abstract class PageViewModel<TParameter> : MvxViewModel<TParameter>, IDisposable, ITitled
    {

        #region Fields

        private string _title;
        private string _caption;

        protected readonly IDataAnalysisService _dataAnalysisService;

        private readonly PageViewModelLifecycleHandler<TParameter> _lifecycleHandler;
        private bool _disposed;

        #endregion Fields

        public string Title
        {
            get
            {
                return _title;
            }

            protected set
            {
                SetProperty(ref _title, value, nameof(Title));
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }

            protected set
            {
                SetProperty(ref _caption, value, nameof(Caption));
            }
        }

        public ICollection<IDisposable> Disposables
        {
            get { return _lifecycleHandler.Disposables; }
        }

        protected CancellationToken PageCancellationToken => _lifecycleHandler.PageCancellationToken;

        #region Constructor

        protected PageViewModel()
        {
            // Both values are set through the property setters, so they start as empty strings
            // rather than null.
            Title = string.Empty;
            Caption = string.Empty;

            // Taken from the global container where the app registers one (the first app does).
            Mvx.IoCProvider.TryResolve(out _dataAnalysisService);
            // Create receives this instance and yields the typed handler to which the Prepare
            // override forwards parameters.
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

            // Skipped when no analysis service was registered. The name recorded is that of the
            // concrete subclass.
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

            // The close notification is sent after the handler has processed the destroy and
            // before the base class does. It carries the page type, not the instance.
            var navigationService = Mvx.IoCProvider.Resolve<IMvxExtendedNavigationService>();
            navigationService.NotifyClose(GetType());

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Does not call the base Prepare: the handler is the only receiver of the parameter here,
        /// and subclasses read their own values from it.
        /// </summary>
        public override void Prepare(TParameter parameter)
        {
            _lifecycleHandler.Prepare(parameter);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Base state is written before the handler's, and reloading restores it in the same
            // order.
            base.SaveStateToBundle(bundle);
            _lifecycleHandler.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            _lifecycleHandler.ReloadFromBundle(state);
        }

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            _lifecycleHandler.Dispose(disposing);
        }

        /// <summary>
        /// Reached only if Dispose() never ran; it forwards Dispose(false) to the handler.
        /// </summary>
        ~PageViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// Because of _disposed, repeated calls dispose the handler only once, but
        /// GC.SuppressFinalize still runs each time.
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
