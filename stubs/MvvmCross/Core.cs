// Stands in for MvvmCross (core): MvvmCross.Core, the setup that builds the container, logging,
// view model loading, view dispatch, navigation and the app, with the hooks a platform setup
// overrides; the setup singleton; the app lifetime events.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    /// <summary>
    /// Startup in two steps. InitializePrimary: container (CreateIocProvider with CreateIocOptions),
    /// logging (CreateLogFactory, CreateLogProvider), then InitializeFirstChance. InitializeSecondary:
    /// messenger, view model locator and loader, views container (InitializeViewLookup), view
    /// dispatcher over the presenter (CreateViewPresenter), navigation (CreateNavigationService),
    /// the app (CreateApp, registered as IMvxApplication, then its Initialize), and last
    /// InitializeLastChance. Each first/last chance hook with the container calls the one without.
    /// </summary>
    public abstract class MvxSetup
    {
        protected abstract IMvxApplication CreateApp();

        protected abstract IMvxViewPresenter CreateViewPresenter();

        public virtual void InitializePrimary()
        {
            var iocProvider = CreateIocProvider();
            InitializeLoggingServices(iocProvider);
            InitializeFirstChance(iocProvider);
        }

        public virtual void InitializeSecondary()
        {
            var iocProvider = Mvx.IoCProvider;

            iocProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());

            var locator = CreateDefaultViewModelLocator(iocProvider);
            iocProvider.RegisterSingleton(locator);
            var locatorCollection = new MvxViewModelLocatorCollection(locator);
            iocProvider.RegisterSingleton<IMvxViewModelLocatorCollection>(locatorCollection);
            iocProvider.RegisterSingleton<IMvxViewModelLoader>(CreateViewModelLoader(locatorCollection));

            var viewsContainer = CreateViewsContainer();
            iocProvider.RegisterSingleton(viewsContainer);
            InitializeViewLookup(viewsContainer);

            var viewDispatcher = CreateViewDispatcher();
            iocProvider.RegisterSingleton(viewDispatcher);
            iocProvider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(viewDispatcher);

            iocProvider.RegisterSingleton(CreateNavigationService(iocProvider));

            var app = CreateApp();
            iocProvider.RegisterSingleton(app);
            app.Initialize();

            InitializeLastChance(iocProvider);
        }

        protected virtual IMvxIocOptions CreateIocOptions() => new MvxIocOptions();

        protected virtual IMvxIoCProvider CreateIocProvider() => MvxIoCProvider.Initialize(CreateIocOptions());

        protected virtual ILoggerProvider CreateLogProvider()
            => GetDefaultLogProviderType() == MvxLogProviderType.NLog ? new NLog.Extensions.Logging.NLogLoggerProvider() : null;

        private ILoggerProvider _loggerProvider;

        /// <summary>By default a factory writing to the provider from CreateLogProvider.</summary>
        protected virtual ILoggerFactory CreateLogFactory()
            => LoggerFactory.Create(builder =>
            {
                if (_loggerProvider != null) builder.AddProvider(_loggerProvider);
            });

        public virtual MvxLogProviderType GetDefaultLogProviderType() => MvxLogProviderType.None;

        protected virtual void InitializeLoggingServices(IMvxIoCProvider iocProvider)
        {
            _loggerProvider = CreateLogProvider();
            if (_loggerProvider != null)
                iocProvider.RegisterSingleton(_loggerProvider);
            var loggerFactory = CreateLogFactory();
            iocProvider.RegisterSingleton(loggerFactory);
            iocProvider.RegisterSingleton<ILogger>(loggerFactory.CreateLogger("App"));

            var logProvider = new MvxLogProvider(loggerFactory);
            iocProvider.RegisterSingleton<IMvxLogProvider>(logProvider);
            iocProvider.RegisterSingleton(logProvider.GetLogFor("MvvmCross"));
        }

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) => InitializeFirstChance();

        protected virtual void InitializeFirstChance() { }

        protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider) => InitializeLastChance();

        protected virtual void InitializeLastChance() { }

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator(IMvxIoCProvider iocProvider) => new MvxDefaultViewModelLocator(iocProvider);

        protected virtual IMvxViewModelLoader CreateViewModelLoader(IMvxViewModelLocatorCollection locatorCollection) => new MvxViewModelLoader(locatorCollection);

        protected virtual IMvxViewsContainer CreateViewsContainer() => new MvxViewsContainer();

        /// <summary>Fills the views container, e.g. from the views' view model types.</summary>
        protected virtual void InitializeViewLookup(IMvxViewsContainer viewsContainer) { }

        protected virtual IMvxViewDispatcher CreateViewDispatcher() => new MvxViewDispatcher(CreateViewPresenter());

        protected virtual IMvxNavigationService CreateNavigationService(IMvxIoCProvider iocProvider)
            => new MvxNavigationService(iocProvider.Resolve<IMvxViewModelLoader>(), iocProvider.Resolve<IMvxViewDispatcher>(), iocProvider);

        /// <summary>The assembly of the app.</summary>
        public virtual IEnumerable<Assembly> GetViewModelAssemblies()
            => new[] { (Mvx.IoCProvider?.TryResolve<IMvxApplication>(out var app) == true ? app : CreateApp()).GetType().Assembly };
    }

    public interface IMvxSetupMonitor
    {
        Task InitializationComplete();
    }

    /// <summary>Holds the one setup of the process and runs it once.</summary>
    public abstract class MvxSetupSingleton : MvxSingleton<MvxSetupSingleton>
    {
        private readonly object _lock = new object();
        private bool _initialized;
        private bool _initializing;

        protected MvxSetup Setup { get; set; }

        public virtual void EnsureInitialized()
        {
            lock (_lock)
            {
                if (_initialized || _initializing)
                    return;
                _initializing = true;
            }
            try
            {
                Setup.InitializePrimary();
                Setup.InitializeSecondary();
                _initialized = true;
            }
            finally
            {
                _initializing = false;
            }
        }

        /// <summary>
        /// Runs the app start the app registered, if it has not run yet, without waiting for its
        /// first page: the thread that starts the app is the one that shows it. A failure is logged.
        /// </summary>
        public virtual void StartApp(object hint = null)
        {
            if (Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var appStart) && !appStart.IsStarted)
                appStart.StartAsync(hint).ContinueWith(t =>
                {
                    if (Mvx.IoCProvider.TryResolve<IMvxLogProvider>(out var logProvider))
                        logProvider.GetLogFor<MvxSetupSingleton>().ErrorException("App start failed", t.Exception?.InnerException);
                }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    public enum MvxLifetimeEvent
    {
        Launching,
        ActivatedFromMemory,
        ActivatedFromDisk,
        Deactivated,
        Closing
    }

    public class MvxLifetimeEventArgs : EventArgs
    {
        public MvxLifetimeEventArgs(MvxLifetimeEvent lifetimeEvent)
        {
            LifetimeEvent = lifetimeEvent;
        }

        public MvxLifetimeEvent LifetimeEvent { get; }
    }

    public interface IMvxLifetime
    {
        event EventHandler<MvxLifetimeEventArgs> LifetimeChanged;
    }

    /// <summary>Base of a platform lifetime monitor, which reports the app's lifetime events.</summary>
    public abstract class MvxLifetimeMonitor : IMvxLifetime
    {
        public event EventHandler<MvxLifetimeEventArgs> LifetimeChanged;

        protected void FireLifetimeChange(MvxLifetimeEvent which) => LifetimeChanged?.Invoke(this, new MvxLifetimeEventArgs(which));
    }
}
