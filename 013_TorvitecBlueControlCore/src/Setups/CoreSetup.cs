/*
 * Fills the MvvmCross IoC container for the app core. Initialize first lets the derived class list
 * its component setups and runs them. It then registers services by naming convention as lazy
 * singletons and types marked for direct initialization as eager singletons. Next come a fixed set
 * of explicit singletons, most of them built at once. Last, the authorization service's current
 * context is granted the Operator role, so that service must be resolvable by then.
 */
namespace Torvitec.BlueControl.Core.Setups
{
    using Torvitec.App.Core;
    using Torvitec.App.Core.Services;
    using Torvitec.App.Core.Timers;
    using Torvitec.BlueControl.Core.Contexts;
    using Torvitec.BlueControl.Core.Authorization;
    using Torvitec.BlueControl.Core.Bluetooth;
    using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Mappings;
    using Torvitec.BlueControl.Core.Connection;
    using Torvitec.BlueControl.Core.Device.Api.Warnings.Input.Xml;
    using Torvitec.BlueControl.Core.Localization;
    using Torvitec.BlueControl.Core.Storage;
    using Torvitec.BlueControl.Core.Templating.Storage;
    using Torvitec.App.Core.Setups;
    using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
    using Torvitec.BlueControl.Core.Menus.Info;
    using Torvitec.BlueControl.Core.Menus.Concept.Input.Localization;
    using Torvitec.BlueControl.Core.Parser.GateInformationCode;
    using Torvitec.BlueControl.Core.Parser.GateInformationCode.Tokenization;
    using Torvitec.Core;
    using MvvmCross;
    using MvvmCross.IoC;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Torvitec.App.Core.BlueConnect.Connectivity;

    public abstract class CoreSetup
    {
        public const string LibraryDatabaseName = "torvitec-bluecontrol.sqlite3";
        public const string ApplicationDatabaseName = "app.sqlite3";

        /// <summary>
        /// Runs the setup against the global Mvx.IoCProvider container.
        /// </summary>
        public void Initialize() => Initialize(Mvx.IoCProvider);

        public virtual void Initialize(IMvxIoCProvider ioc)
        {
            Guard.NotNull(ioc, nameof(ioc));

            ComponentsSetup setup = new ComponentsSetup();
            // Component setups run before any registration below, so the singletons they register
            // can be resolved as constructor arguments of the eagerly built types.
            AddSetupComponents(setup);
            setup.Initialize(ioc);

            ioc.ConstructAndRegisterSingleton<IMenuConceptIndex, MenuConceptIndex>();
            RegisterServicesAsSingleton();
            InitializeRunningServices();
            // ConstructAndRegisterSingleton builds the instance now, resolving its constructor
            // arguments from what is already registered, and replaces any earlier registration of
            // the same interface.
            ioc.ConstructAndRegisterSingleton<IDeviceLanguageProvider, DeviceLanguageProvider>();
            ioc.ConstructAndRegisterSingleton<IDatabaseCollectionProvider, DatabaseCollectionProvider>();
            ioc.ConstructAndRegisterSingleton<ITemplateRepository, TemplateRepository>();
            ioc.ConstructAndRegisterSingleton<IContextFactory, ContextFactory>();
            ioc.ConstructAndRegisterSingleton<IErrorsProvider, ErrorsProvider>();
            ioc.ConstructAndRegisterSingleton<IWarningInformationMapper, WarningInformationMapper>();
            ioc.ConstructAndRegisterSingleton<IMenuInfoProvider, MenuInfoProvider>();
            // Lazy registration defers creating this view model until it is first resolved.
            ioc.LazyConstructAndRegisterSingleton<ConnectionLostViewModel, ConnectionLostViewModel>();
            ioc.ConstructAndRegisterSingleton<IScheduler, ThreadingTimerScheduler>();
            ioc.ConstructAndRegisterSingleton<IDeviceProximityStateStore, SimpleDeviceProximityStateStore>();
            ioc.ConstructAndRegisterSingleton<IConnectivityTrackerFactory, DeviceConnectivityTrackerFactory>();
            ioc.ConstructAndRegisterSingleton<IBleAvailabilityStateToMessageConverter, BleAvailabilityStateToMessageConverter>();
            ioc.ConstructAndRegisterSingleton<IMenuConceptLocalizationService, PoMenuConceptLocalizationService>();
            ioc.ConstructAndRegisterSingleton<IGateInformationTokenizer, GateInformationTokenizer>();
            ioc.ConstructAndRegisterSingleton<IGateInformationParserFactory, GateInformationParserFactory>();

            IAuthorizationService authorizationService = ioc.Resolve<IAuthorizationService>();
            authorizationService.CurrentContext.Grant(Role.Operator);
        }

        /// <summary>
        /// An override that calls the base, as AppSetup does, keeps logging and error-handler setup
        /// first in the list.
        /// </summary>
        protected virtual void AddSetupComponents(ComponentsSetup setup) => setup.Add<LogSetup>().Add<ErrorHandlerSetup>();

        public void InitializeRunningServices()
        {
            // Registers every creatable core type carrying DirectInitializationAttribute under
            // each interface it implements; RegisterAsSingleton constructs each one immediately.
            CoreProject.Assembly.CreatableTypes().WithAttribute<DirectInitializationAttribute>().AsInterfaces().RegisterAsSingleton();
        }

        public void RegisterServicesAsSingleton()
        {
            // Unions the creatable types of both assemblies, dropping duplicates, and keeps those
            // whose name ends with "Service". Implementers of the Bluetooth availability and
            // menu-localization interfaces are excluded; the latter is registered explicitly in
            // Initialize. Example: a ClockService implementing IClockService becomes a lazy
            // singleton for IClockService, created on first resolve.
            IEnumerable<Type> serviceTypes = CoreProject.Assembly.CreatableTypes().Union(Torvitec.App.Core.Project.Assembly.CreatableTypes()).EndingWith("Service")
                .Where(type => !typeof(IBluetoothLowEnergyAvailabilityService).IsAssignableFrom(type))
                .Where(type => !typeof(IMenuConceptLocalizationService).IsAssignableFrom(type));

            serviceTypes.AsInterfaces().RegisterAsLazySingleton();
        }
    }
}
