// Stand-in for MvvmCross.Platforms.Android.Core: the Android application that runs the setup,
// the App's Initialize and its app start on OnCreate; the Android setup (context, view lookup
// from the activities' view model types, presenter, target binding factories, lifetime monitor)
// and its singleton.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : Application
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        protected MvxAndroidApplication(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            MvxAndroidSetupSingleton.RegisterSetupType<TMvxAndroidSetup>();
        }

        public override void OnCreate()
        {
            base.OnCreate();
            var setupSingleton = MvxAndroidSetupSingleton.EnsureSingletonAvailable(this);
            setupSingleton.EnsureInitialized();
            setupSingleton.StartApp();
        }
    }

    public abstract class MvxAndroidSetup : MvxSetup
    {
        public Context ApplicationContext { get; private set; }

        public virtual void PlatformInitialize(Context applicationContext)
        {
            ApplicationContext = applicationContext;
            (applicationContext as Application)?.RegisterActivityLifecycleCallbacks(MvxApplicationCallbacksCurrentTopActivity.Instance);
        }

        /// <summary>The assemblies holding the views: the app's Android assembly, where the setup is.</summary>
        public virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

        protected override IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);

        protected override IMvxViewDispatcher CreateViewDispatcher() => new MvxAndroidViewDispatcher(CreateViewPresenter());

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            var registry = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(registry);
            iocProvider.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            iocProvider.RegisterSingleton<IMvxAndroidViewModelLoader>(new MvxAndroidViewModelLoader());
            iocProvider.RegisterSingleton<IMvxLifetime>(new MvxAndroidLifetimeMonitor());
            base.InitializeFirstChance(iocProvider);
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) => MvvmCross.Platforms.Android.Binding.MvxAndroidBindingBuilder.FillTargetFactories(registry);

        /// <summary>Maps each view model type to the activities and fragments whose ViewModel is of that type.</summary>
        protected override void InitializeViewLookup(IMvxViewsContainer viewsContainer)
        {
            foreach (var viewType in AndroidViewAssemblies.SelectMany(a => a.GetTypes()))
            {
                if (viewType.IsAbstract || viewType.IsGenericTypeDefinition || !typeof(IMvxView).IsAssignableFrom(viewType))
                    continue;
                var viewModelType = viewType.GetProperty(nameof(IMvxView.ViewModel), BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.PropertyType
                    ?? viewType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.Name == nameof(IMvxView.ViewModel))
                        .Select(p => p.PropertyType).FirstOrDefault(t => t != typeof(IMvxViewModel));
                if (viewModelType != null && viewModelType != typeof(IMvxViewModel) && !viewModelType.IsInterface && !viewModelType.IsAbstract)
                    viewsContainer.Add(viewModelType, viewType);
            }
        }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup
        where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp() => Mvx.IoCProvider.IoCConstruct<TApplication>();

        public override IEnumerable<Assembly> GetViewModelAssemblies() => new[] { typeof(TApplication).Assembly };
    }

    /// <summary>Holds the Android setup of the process; it is made from the setup type the application registered.</summary>
    public class MvxAndroidSetupSingleton : MvxSetupSingleton
    {
        private static Type _setupType;

        /// <summary>
        /// The assemblies are ignored in this stub, which keeps only the setup type; MvvmCross
        /// keeps them together with the setup type.
        /// </summary>
        public static void RegisterSetupType<TMvxSetup>(params Assembly[] assemblies) where TMvxSetup : MvxAndroidSetup, new()
            => _setupType = typeof(TMvxSetup);

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            if (Instance is MvxAndroidSetupSingleton existing)
                return existing;
            if (_setupType == null)
                throw new MvvmCross.Exceptions.MvxException("No Android setup type registered: start the MvxAndroidApplication first");
            var setup = (MvxAndroidSetup)Activator.CreateInstance(_setupType);
            setup.PlatformInitialize(applicationContext.ApplicationContext ?? applicationContext);
            return new MvxAndroidSetupSingleton { Setup = setup };
        }
    }

    /// <summary>The app's lifetime as its activities report it: Launching at the first activity created,
    /// Deactivated when no activity is started any more, ActivatedFromMemory when one starts again.</summary>
    public class MvxAndroidLifetimeMonitor : MvxLifetimeMonitor
    {
        private bool _launched;
        private bool _deactivated;
        private int _started;

        public void OnCreate()
        {
            if (_launched) return;
            _launched = true;
            FireLifetimeChange(MvxLifetimeEvent.Launching);
        }

        public void OnStart()
        {
            if (_started++ > 0 || !_deactivated) return;
            _deactivated = false;
            FireLifetimeChange(MvxLifetimeEvent.ActivatedFromMemory);
        }

        public void OnStop()
        {
            if (--_started > 0) return;
            _deactivated = true;
            FireLifetimeChange(MvxLifetimeEvent.Deactivated);
        }
    }
}
