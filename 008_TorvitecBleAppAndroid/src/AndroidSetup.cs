/*
 * Sets up MvvmCross on Android by filling the IoC container in two phases. InitializeFirstChance
 * registers logging, dialogs, billing, paths, language and convention-found services, and then,
 * after the base call, the HAL dependencies, BLE availability and the brand chosen from the
 * package name. InitializeLastChance adds notification, settings, time correction, purchase,
 * location, widget and permission services, and starts the core running services. The remaining
 * overrides plug in NLog, interface property injection, a presenter, a duplicate-blocking
 * navigation decorator and custom binding names. Several services are registered under more than
 * one type, so each of those types resolves to the same instance.
 */
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Acr.UserDialogs;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Torvitec.App.Android;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Bindings;
using Torvitec.App.Android.Bindings.Targets;
using Torvitec.App.Android.Localization;
using Torvitec.App.Android.Permissions;
using Torvitec.App.Android.Presenters;
using Torvitec.App.Android.Platform;
using Torvitec.App.Android.Services;
using Torvitec.App.Core;
using Torvitec.App.Core.BlueConnect.BluetoothLE;
using Torvitec.App.Core.BlueConnect.Logging;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.App.Core.Threading;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Android;
using Torvitec.BleApp.Android.Activities;
using Torvitec.BleApp.Android.CustomBinding;
using Torvitec.BleApp.Android.Presenters;
using Torvitec.BleApp.Android.Services;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Setups;
using Torvitec.BleApp.Core.ViewModels.LegalNotice;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using NLog.Extensions.Logging;
using Plugin.InAppBilling;
using UTIL.DependencyService;
using Xamarin.Android.Net;
using AndroidPathProvider = Torvitec.App.Android.Services.AndroidPathProvider;

namespace Torvitec.BleApp.Android
{
	public sealed class AndroidSetup : MvxAndroidSetup<Torvitec.BleApp.Core.App<AlreadyStarted>>
	{
		#region Overrides of MvxSetup

		protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
		{
			// The provider must already be in the container. Setup resolves it here, before
			// anything below can log.
			var loggerProvider = iocProvider.Resolve<ILoggerProvider>();

			// The category comes from nameof, so it reads "Torvitec.BleApp.Android".
			var nativeAndroidLogger = loggerProvider.CreateLogger(nameof(Torvitec) + "." + nameof(BleApp) + "."+nameof(Android));
			// This registers the instance under its declared type, ILogger. It is the only ILogger
			// registration in this class, and CreateNavigationService resolves it.
			iocProvider.RegisterSingleton(nativeAndroidLogger);

			iocProvider.RegisterSingleton(UserDialogs.Instance);
			iocProvider.RegisterSingleton(CrossInAppBilling.Current);
		
			iocProvider.LazyConstructAndRegisterSingleton<IPlatformTaskFactory, ObservablePlatformTaskFactory>();

			iocProvider.RegisterSingleton<IPathProvider>(new AndroidPathProvider(ApplicationContext));

			IMvxLanguageBinder languageBinder = new AndroidLanguageBinder(ApplicationContext);
			iocProvider.RegisterSingleton(languageBinder);

			iocProvider.LazyConstructAndRegisterSingleton<IAndroidPlayServiceAvailabilityService, AndroidPlayServiceAvailabilityService>();

			// This runs before the base call and before the BLE and HTTP registrations below, so
			// those explicit registrations replace any convention-made one for the same type.
			RegisterPlatformServices();

			base.InitializeFirstChance(iocProvider);

			// HAL dependencies are registered after base setup. They use ApplicationContext and
			// build configuration flags.
			InitializeHardwareAbstractionLayer();

			AndroidBluetoothLowEnergyAvailabilityService bluetoothLowEnergyAvailabilityService =
				new AndroidBluetoothLowEnergyAvailabilityService(ApplicationContext);

			// The same instance is registered under the interface and again under its concrete
			// type, so code asking for either gets one object.
			iocProvider.RegisterSingleton<IBluetoothLowEnergyAvailabilityService>(
				bluetoothLowEnergyAvailabilityService);
			iocProvider.RegisterSingleton(bluetoothLowEnergyAvailabilityService);

			// The brand is picked by exact package name match. Any other package, including the
			// one matching ExportNamespace, falls back to CustomAppId.Default. "velretix" maps to
			// BluGate, not to a same-named value.
			string packageName = ApplicationContext.PackageName;
			// OemConfiguration is static. Anything reading the package name or CustomerAppId must
			// run after this point.
			OemConfiguration.PackageName = packageName;
			if (packageName == "eu.torvitec.midazo.telnotra")
				OemConfiguration.CustomerAppId = CustomAppId.Midazo;
			else if (packageName == "eu.torvitec.cynetec.telnotra")
				OemConfiguration.CustomerAppId = CustomAppId.Cynetec;
			else if (packageName == "eu.torvitec.cymero.telnotra")
				OemConfiguration.CustomerAppId = CustomAppId.Cymero;
			else if (packageName == "eu.torvitec.velretix.telnotra")
				OemConfiguration.CustomerAppId = CustomAppId.BluGate;
			else
				OemConfiguration.CustomerAppId = CustomAppId.Default;

			// This comes last in first-chance setup, so the Android client handler is in place
			// before last-chance services are constructed.
			InitializeHttpHandler(iocProvider);
		}


		protected override void InitializeLastChance(IMvxIoCProvider iocProvider)
		{
			// Notification services are registered before the base call, so anything the base
			// constructs can resolve them.
			InitializeNotificationService(iocProvider);

			// ConstructAndRegisterSingleton builds the instance immediately. Every dependency of
			// AndroidPlatformSettingsService must therefore already be registered.
			iocProvider.ConstructAndRegisterSingleton<IPlatformSettingsService, AndroidPlatformSettingsService>();

			base.InitializeLastChance(iocProvider);

			// This is constructed after base last-chance setup, so it can depend on everything
			// registered up to here.
			iocProvider.ConstructAndRegisterSingleton<DeviceTimeCorrectionService, DeviceTimeCorrectionService>();

			((CoreSetup)Torvitec.BleApp.Core.App.Setup).InitializeRunningServices();

			// One IAPVerificationService instance serves both IInAppBillingVerifyPurchase and
			// IPurchaseItemService.
			IAPVerificationService iapService = iocProvider.ConstructAndRegisterSingleton<IInAppBillingVerifyPurchase, IAPVerificationService>();
			iocProvider.RegisterSingleton<IPurchaseItemService>(iapService);

			AndroidLocationAvailabilityService geolocationAvailabilityService = new AndroidLocationAvailabilityService(iocProvider.Resolve<IMvxMessenger>());
			iocProvider.RegisterSingleton<AndroidLocationAvailabilityService>(geolocationAvailabilityService);
		
			// This runs after base setup, which provides the IMvxViewsContainer that the mappings
			// are added to.
			InitializeCustomViewModelToViewMappings();

			AndroidWidgetService widgetService = new AndroidWidgetService(iocProvider.Resolve<IMvxMessenger>(), ApplicationContext);
			iocProvider.RegisterSingleton<AndroidWidgetService>(widgetService);

			BackgroundLocationPermission permissionBackgroundLocation = new BackgroundLocationPermission();
			iocProvider.RegisterSingleton<IBackgroundLocationPermission>(permissionBackgroundLocation);

			BluetoothPermission permissionBluetooth = new BluetoothPermission();
			iocProvider.RegisterSingleton<IBluetoothPermission>(permissionBluetooth);

			PushNotificationPermission permissionPushNotification = new PushNotificationPermission();
			iocProvider.RegisterSingleton<IPushNotificationPermission>(permissionPushNotification);
		}

		private void RegisterPlatformServices()
		{
			// Union removes types that appear in both assemblies, so each type is registered once.
			var types = Torvitec.App.Android.AndroidProject.Assembly.CreatableTypes()
				.Union(Torvitec.App.Core.Project.Assembly.CreatableTypes());

			// Every creatable type whose name ends in "Service" is registered under each interface
			// it implements. BLE availability is excluded because it is registered as an instance
			// built with ApplicationContext. Navigation is excluded because
			// CreateNavigationService supplies it.
			types.EndingWith("Service")
				.Where(type => !typeof(IBluetoothLowEnergyAvailabilityService).IsAssignableFrom(type))
				.Where(type => !typeof(IMvxNavigationService).IsAssignableFrom(type))
				.AsInterfaces()
				.RegisterAsLazySingleton(); // deferred construction
		}

		private void InitializeNotificationService(IMvxIoCProvider iocProvider)
		{
			// this service is on-demand, because it immediately subscribes to the messages
			iocProvider?.LazyConstructAndRegisterSingleton<IApplianceNotificationService>(() => new AndroidNotificationService(ApplicationContext));
			// The factory resolves IApplianceNotificationService, so INotificationService and
			// IApplianceNotificationService share one AndroidNotificationService. If iocProvider
			// is null, none of these registrations happen.
			iocProvider?.LazyConstructAndRegisterSingleton<INotificationService>(() => iocProvider.Resolve<IApplianceNotificationService>());

			iocProvider?.LazyConstructAndRegisterSingleton<AndroidFirebaseService, AndroidFirebaseService>();
		}

		private void InitializeHttpHandler(IMvxIoCProvider ioc)
		{
			AndroidClientHandler httpHandler = new AndroidClientHandler();
			// Registered as the base HttpClientHandler type, so anything resolving
			// HttpClientHandler gets the Android native handler.
			ioc.RegisterSingleton<HttpClientHandler>(httpHandler);
		}

		private void InitializeHardwareAbstractionLayer()
		{
			// All existing registrations are cleared first, so each RegisterDependency call below
			// adds to an empty registry.
			if (DependencyService.AreDependenciesRegistered())
				DependencyService.UnregisterAll();

			// folgende Dependencies ueberschreiben Dependencies die schon über das Attribut definiert sind, deswegen Unregister wichtig
			HAL.Android.Timing.NativeTimer.RegisterDependency();

			
			// Devices without the BLE system feature get the emulator adapter, so BLE-dependent
			// code still finds an adapter.
			if (ApplicationContext.PackageManager.HasSystemFeature(PackageManager.FeatureBluetoothLe))
			{
				HAL.Android.BluetoothLE.CentralAdapter.CentralAdapterProperties properties = new HAL.Android.BluetoothLE.CentralAdapter.CentralAdapterProperties(ApplicationContext, false);
				HAL.Android.BluetoothLE.CentralAdapter.RegisterDependency(properties);
			}
			else
				EmulatorCentralAdapter.RegisterDependency();

			// The build flag decides whether library log output goes to the MvvmCross debug
			// console or is dropped.
			if (BuildConfigurations.ConfigLibraryLogs)
				MvxLogDebugConsole.RegisterDependency();
			else
				NoLogDebugConsole.RegisterDependency();

			HAL.Android.Crypto.Hashing.MD5Engine.RegisterDependency();
			HAL.Android.RSA.RSAEngine.RegisterDependency();
			HAL.Android.Crypto.Hashing.SHA256Engine.RegisterDependency();
			HAL.Crypto.Hashing.Checksum.CRC16ChecksumEngine.RegisterDependency();
			HAL.TransferClient.Http.HttpExchangeManager.RegisterDependency();
			HAL.Android.WearOS.WearAdapter.RegisterDependency(ApplicationContext, "wear");//Tag .. in Wear App gleich stellen
		}

		private void InitializeCustomViewModelToViewMappings()
		{
			// These explicit pairs override the name-based view lookup. Two view models share
			// LegalNoticeActivity.
			var viewsContainer = Mvx.IoCProvider.Resolve<IMvxViewsContainer>();

			viewsContainer.Add<PrivacyViewModel, LegalNoticeActivity>();
			viewsContainer.Add<TermsOfUseViewModel, LegalNoticeActivity>();

			viewsContainer.Add<OnboardingViewModel, OnBoardingActivity>();
		}


		#region Overrides of MvvmCross.Platforms.Android.Core.MvxAndroidSetup<Torvitec.BleApp.Core.App<Torvitec.BleApp.Android.AlreadyStarted>>

		protected override IMvxAndroidViewPresenter CreateViewPresenter()
		{
			// The presenter is registered as IFragmentNavigationEventEmitting, so subscribers to
			// fragment navigation events get the presenter instance that Setup returns.
			AndroidNavigationPresenter androidViewPresenter = new AndroidNavigationPresenter(AndroidViewAssemblies);

			Mvx.IoCProvider.RegisterSingleton<IFragmentNavigationEventEmitting>(androidViewPresenter);

			return androidViewPresenter;
		}

		#endregion

		#region Overrides of MvxSetup

		/// <summary>
		/// Property Injection
		/// </summary>
		protected override IMvxIocOptions CreateIocOptions()
		{
			// With AllInterfaceProperties, the container also fills every interface-typed property
			// of objects it constructs, in addition to their constructor parameters.
			return new MvxIocOptions
			{
				PropertyInjectorOptions = new MvxPropertyInjectorOptions
				{
					InjectIntoProperties = MvxPropertyInjection.AllInterfaceProperties
				}
			};
		}

		protected override IMvxIoCProvider CreateIocProvider()
		{
			IMvxIoCProvider ioCProvider = base.CreateIocProvider();
			// The provider registers itself, so constructors and injected properties can ask for
			// IMvxIoCProvider.
			ioCProvider.RegisterSingleton<IMvxIoCProvider>(ioCProvider);
			return ioCProvider;
		}

		protected override IMvxNavigationService CreateNavigationService(IMvxIoCProvider iocProvider)
		{
			// The base service is wrapped and never returned directly. Every navigation goes
			// through the duplicate-blocking decorator.
			IMvxNavigationService unBlockedService = base.CreateNavigationService(iocProvider);

			IMvxViewModelLoader viewModelLoader = iocProvider.Resolve<IMvxViewModelLoader>();
			IMvxViewDispatcher mvxViewDispatcher = iocProvider.Resolve<IMvxViewDispatcher>();
			ILogger loggerProvider = iocProvider.Resolve<ILogger>();
			PreventDuplicateNavigationService preventDuplicateService = new PreventDuplicateNavigationService(unBlockedService, mvxViewDispatcher, viewModelLoader, loggerProvider);

			// The decorator is returned as IMvxNavigationService and also registered under the
			// extended interface and its concrete type, so all three resolve the same object.
			iocProvider.RegisterSingleton<IMvxExtendedNavigationService>(preventDuplicateService);
			iocProvider.RegisterSingleton<PreventDuplicateNavigationService>(preventDuplicateService);
 
			return preventDuplicateService;
		}

		protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
		{
			// The base factories are filled first. The custom names below are added on top of
			// them, for use in layout bindings.
			base.FillTargetFactories(registry);
			registry.RegisterCustomBindingFactory<IMenu>("ContainerMenuGroupEnabled", menu => new MenuGroupEnabledTargetBinding(menu, Resource.Id.container));
			registry.RegisterCustomBindingFactory<IMenuItem>("MenuItemEnabled", menu => new MenuItemEnabledTargetBinding(menu));
			registry.RegisterCustomBindingFactory<View>("SafeOnClick", view => new MvxSafeViewClickBinding(view));
			// UriImage and UriImageCountrySelector use the same binding class and differ only in
			// the fallback drawable resource.
			registry.RegisterCustomBindingFactory<ImageView>("UriImage", imageView => new ImageViewToContactPhotoUriBinding(imageView, Resource.Drawable.aes_personen));
			registry.RegisterCustomBindingFactory<ImageView>("UriImageCountrySelector", imageView => new ImageViewToContactPhotoUriBinding(imageView, Resource.Drawable.ic_flag_china));
			registry.RegisterCustomBindingFactory<ImageView>("ByteToImageConverter", imageView => new ByteToImageViewBinding(imageView, Resource.Drawable.ic_flag_china)); 
			registry.RegisterCustomBindingFactory<ConstraintLayout>("BackgroundResource", constraintLayout => new ConstraintLayoutBackgroundToBackgroundResourceBinding(constraintLayout));
		}
		#endregion

		#endregion

		#region CreateLogFactory

		/// <summary>
		/// Logger factory and provider both come from NLog, so the loggers created in
		/// InitializeFirstChance write through NLog.
		/// </summary>
		protected override ILoggerFactory CreateLogFactory()
		{
			return new NLogLoggerFactory();
		}

		protected override ILoggerProvider CreateLogProvider()
		{
			// use NLog
			return new NLogLoggerProvider();
		}

		#endregion
	}
}
