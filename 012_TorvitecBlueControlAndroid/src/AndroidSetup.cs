/*
 * Bootstraps MvvmCross for the Android app by overriding setup hooks that the base setup class
 * calls. InitializeFirstChance registers the logger, platform services and current-activity
 * access, starts App Center, and runs the base step before registering hardware abstraction
 * dependencies. InitializeLastChance adds settings, explicit view model to activity mappings and
 * the availability services before the base step. The factory overrides build the IoC container,
 * presenter and navigation service, and several of them also register what they build so that
 * later code resolves the same instance. The remaining overrides add binding targets, choose NLog
 * and list the assemblies scanned for view models.
 */
using System.Collections.Generic;
using System.Reflection;

using Android.Content;
using Android.Views;

using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;

using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Localization;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

using Plugin.CurrentActivity;

using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Threading;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.BlueConnect.Logging;
using Torvitec.App.Core.BlueConnect.BluetoothLE;

using Torvitec.App.Android.Services;
using Torvitec.App.Android.Localization;
using Torvitec.App.Android.Platform;
using Torvitec.App.Android.Presenters;
using Torvitec.App.Android.Bindings.Targets;

using Torvitec.BlueControl.Android.Services;
using Torvitec.BlueControl.Android.Activities;
using Torvitec.BlueControl.Android.Presenters;
using Torvitec.BlueControl.Android.Bindings;

using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Menus.Conditions;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using Torvitec.BlueControl.Core.Templating.ViewModels;

using HAL.Android.RSA;
using HAL.Android.Crypto.Hashing;
using HAL.Android.Timing;

using HAL.TransferClient.Http;

using HAL.Crypto.Hashing.Checksum;
using HAL.Android.BluetoothLE;

namespace Torvitec.BlueControl.Android
{
    /// <summary>
    /// Core.Application is both the generic argument and the object CreateApp returns, so setup and
    /// app share one application type.
    /// </summary>
    public sealed class AndroidSetup : MvxAndroidSetup<Core.Application>
    {
        protected override void InitializeFirstChance() 
        {
            // Runs before any registration, so everything resolved later already sees the default
            // instance factory.
            ParameterCache.InstanceFactory = ParameterCache.DefaultInstanceFactory;

            // Every registration below goes into this one container, which CreateIocProvider also
            // registers as IMvxIoCProvider.
            var iocProvider = Mvx.IoCProvider;

            // The shared layers log through Microsoft.Extensions.Logging's ILogger: one from the log factory serves them.
            iocProvider.RegisterSingleton(iocProvider.Resolve<Microsoft.Extensions.Logging.ILoggerFactory>().CreateLogger(AndroidProject.Assembly.GetName().Name));

            // Register task factory to be lazy constructed
            iocProvider.LazyConstructAndRegisterSingleton<IPlatformTaskFactory, ObservablePlatformTaskFactory>();

            // Register platform specific services
            iocProvider.RegisterSingleton<IPathProvider>(new AndroidPathProvider(ApplicationContext));
            // Plain registrations pass a ready instance, eager Construct calls build the type now
            // from dependencies that must already be registered, and Lazy ones wait until the
            // first resolve.
            iocProvider.RegisterSingleton<IVibrationService>(new AndroidVibrationService());
            iocProvider.RegisterSingleton<IMvxLanguageBinder>(new AndroidLanguageBinder(ApplicationContext));
            iocProvider.ConstructAndRegisterSingleton<IAppStateInfoService, AndroidAppStateInfoService>();
            iocProvider.LazyConstructAndRegisterSingleton<IEssentialsDeviceInfoService, AndroidEssentialsDeviceInfoService>();

            // Register istance of CrossCurrentActivity as ICurrentActivity instance
            iocProvider.RegisterSingleton<ICurrentActivity>(CrossCurrentActivity.Current);

            // Starts App Center with its Crashes module before the base first-chance step, not
            // after it.
            SetupAppCenterSdk();

            // Initialize base first chance bootstraping
            base.InitializeFirstChance();

            // Platform independent initialization of hardware abstraction layer
            this.InitializeHardwareAbstractionLayer();
        }

        /// <summary>
        /// Runs after the base first-chance work, so services registered there, such as
        /// IMvxMessenger and IMvxViewsContainer, can be resolved here.
        /// </summary>
        protected override void InitializeLastChance() {
            var iocProvider = Mvx.IoCProvider;

            // Register for any settings access
            iocProvider.ConstructAndRegisterSingleton<IPlatformSettingsService, AndroidPlatformSettingsService>();

            this.InitializeCustomViewModelToViewMappings();

            var bluetoothLowEnergyAvailabilityService = new AndroidBluetoothLowEnergyAvailabilityService(ApplicationContext);
            // One instance goes under both the interface and the concrete type, so either lookup
            // returns the same object and the same state.
            iocProvider.RegisterSingleton<IBluetoothLowEnergyAvailabilityService>(bluetoothLowEnergyAvailabilityService);
            iocProvider.RegisterSingleton<AndroidBluetoothLowEnergyAvailabilityService>(bluetoothLowEnergyAvailabilityService);

            // The messenger is resolved at once and passed in, so it must be registered before
            // this method runs.
            var androidLocationAvailabilityService = new AndroidLocationAvailabilityService(iocProvider.Resolve<IMvxMessenger>());
            iocProvider.RegisterSingleton<AndroidLocationAvailabilityService>(androidLocationAvailabilityService);

            // The base step runs last, after the custom mappings and services above exist.
            base.InitializeLastChance();
        }

		private void SetupAppCenterSdk() {
            // Crashes is passed to Start as the App Center module to enable.
            AppCenter.Start("<appcenter-app-secret>",
                typeof(Crashes));
        }

        /// <summary>
        /// Called only after base.InitializeFirstChance, so the timer, BLE adapter, logger,
        /// checksum, hash, RSA and HTTP engines are registered after the base setup.
        /// </summary>
        private void InitializeHardwareAbstractionLayer()
        {
            // Register HAL dependencies
            NativeTimer.RegisterDependency();

            // See fallback strategy for emulator BLE dependencies.
            if (ApplicationContext.PackageManager.HasSystemFeature(global::Android.Content.PM.PackageManager.FeatureBluetoothLe))
            {
                // The adapter gets the application context, and false as its second property, only
                // when the package manager reports the Bluetooth LE feature.
                CentralAdapter.RegisterDependency(new CentralAdapter.CentralAdapterProperties(ApplicationContext, false));
            }
            else
            {
                // Emulator has no BLE available => do stubbing:
                EmulatorCentralAdapter.RegisterDependency();
            }

            // Each engine registers itself; no shown code makes these calls depend on one
            // another's order.
            MvxLogDebugConsole.RegisterDependency();
            CRC16ChecksumEngine.RegisterDependency();
            MD5Engine.RegisterDependency();
            RSAEngine.RegisterDependency();
            SHA256Engine.RegisterDependency();
            HttpExchangeManager.RegisterDependency();
        }

        /// <summary>
        /// Some of these pairs put several view models on one activity:
        /// ScanGateInfoDataCodeViewModel and ScanDataCodeAndConnectViewModel both open
        /// ScanDataCodeActivity, and three view models open ManualControlMenuActivity.
        /// </summary>
        private void InitializeCustomViewModelToViewMappings()
        {
            var viewsContainer = Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
            
            viewsContainer.Add<AutoChangedMenusConfigurationViewModel, ReviewMenuConfigurationsActivity>();
            viewsContainer.Add<OverviewInitialMenuSettingsViewModel, ReviewMenuConfigurationsActivity>();
            viewsContainer.Add<ScanGateInfoDataCodeViewModel, ScanDataCodeActivity>();
            viewsContainer.Add<ScanDataCodeAndConnectViewModel, ScanDataCodeActivity>();
            viewsContainer.Add<ManualControlViewModel, ManualControlMenuActivity>();
            viewsContainer.Add<CombinedManualControlViewModel, ManualControlMenuActivity>();
            viewsContainer.Add<TemplateConfigurationViewModel, TemplateConfigurationActivity>();
            viewsContainer.Add<TemplateImportViewModel, TemplateConfigurationActivity>();
            viewsContainer.Add<WrappedMenuControlViewModel, ManualControlMenuActivity>();
            viewsContainer.Add<EngineSelectionViewModel, MenuConceptSelectionActivity>();
            viewsContainer.Add<ControlSelectionViewModel, MenuConceptSelectionActivity>();
        }

        protected override IMvxApplication CreateApp()
            => new Core.Application();
            
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var iocProvider = Mvx.IoCProvider;
            // The presenter is built from AndroidViewAssemblies, the assemblies searched for
            // views.
            var fragmentPresenter = new AndroidNavigationPresenter(AndroidViewAssemblies);
            // The presenter is also registered as IFragmentNavigationEventEmitting, so anything
            // that resolves that interface gets the same instance that presents views.
            iocProvider.RegisterSingleton<IFragmentNavigationEventEmitting>(fragmentPresenter);
            return fragmentPresenter;
        }

        /// <summary>
        /// The base service is wrapped: the wrapper blocks duplicate navigations and is the
        /// IMvxExtendedNavigationService too.
        /// </summary>
        protected override IMvxNavigationService CreateNavigationService(IMvxIoCProvider iocProvider)
        {
            // The wrapper gets the base-built service plus a dispatcher, a view model loader and
            // the ILogger, all resolved from the passed container.
            var navigationService = new PreventDuplicateNavigationService(base.CreateNavigationService(iocProvider), iocProvider.Resolve<IMvxViewDispatcher>(),
                iocProvider.Resolve<IMvxViewModelLoader>(), iocProvider.Resolve<Microsoft.Extensions.Logging.ILogger>());
            // Consumers asking for the extended interface get the same wrapper that MvvmCross
            // receives as IMvxNavigationService.
            iocProvider.RegisterSingleton<IMvxExtendedNavigationService>(navigationService);
            return navigationService;
        }

        /// <summary>
        /// The container injects into every interface-typed property of the objects it builds, as
        /// well as into constructors.
        /// </summary>
        protected override IMvxIocOptions CreateIocOptions() =>
            new MvxIocOptions()
            {
                PropertyInjectorOptions = new MvxPropertyInjectorOptions
                {
                    InjectIntoProperties = MvxPropertyInjection.AllInterfaceProperties
                }
            };

        protected override IMvxIoCProvider CreateIocProvider()
        {
            var iocProvider = base.CreateIocProvider();
            // The provider registers itself, so types that take IMvxIoCProvider in a constructor
            // or property get this container.
            iocProvider.RegisterSingleton<IMvxIoCProvider>(iocProvider);

            return iocProvider;
        }

        public override MvxLogProviderType GetDefaultLogProviderType()
            => MvxLogProviderType.NLog;

        /// <summary>
        /// The base registrations run first, and the custom factories after them are keyed by
        /// target type and property name as used in binding text.
        /// </summary>
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);

            // Menu items get Enabled and Checked bindings, named MenuItemEnabled and
            // MenuItemChecked.
            registry.RegisterCustomBindingFactory<IMenuItem>("MenuItemEnabled", view => new MenuItemEnabledTargetBinding(view));
            registry.RegisterCustomBindingFactory<IMenuItem>("MenuItemChecked", view => new MenuItemCheckedTargetBinding(view));
            registry.RegisterCustomBindingFactory<ActionBar>("Title", view => new SupportActionBarTitleTargetBinding(view));
            registry.RegisterCustomBindingFactory<ViewPager>("CurrentItem", view => new ViewPagerCurrentItemTargetBinding(view));

            // Any View gets a BackgroundResource binding built with two fixed resource ids.
            registry.RegisterCustomBindingFactory<global::Android.Views.View>("BackgroundResource", view => new ViewBoolToBackgroundResourceTargetBinding(view, 2131165369, 2131165367));
        }

        public override IEnumerable<Assembly> GetViewModelAssemblies()
        {
            // The list starts from the base assemblies and extends the set that MvvmCross searches
            // for view models.
            var assemblies = new List<Assembly>(base.GetViewModelAssemblies()); 
            assemblies.AddRange(base.GetViewModelAssemblies());

            // These add the assemblies that define PackageInfoListViewModel and
            // PackageInfoViewModel to that search.
            assemblies.Add(typeof(PackageInfoListViewModel).Assembly);
            assemblies.Add(typeof(PackageInfoViewModel).Assembly);

            return assemblies;
        }
    }
}
