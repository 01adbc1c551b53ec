/*
 * Runs the shared startup sequence that fills the MvvmCross container. It sets up logging,
 * plugins, HTTP logging, MAUI essentials and convention-based service registration, then storage,
 * an unobserved-task handler, factories, diagnostics, the device settings manager and the in-app
 * message API. Subclasses supply the plugin and device-explorer registrations. The order in
 * Initialize matters because later steps resolve what earlier steps or the host registered.
 * InitializeRunningServices is separate and belongs after Initialize, since it resolves services
 * that exist only once registration is done.
 */
using Torvitec.App.Core;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.Setups;
using Torvitec.App.Core.Menuconcept;
using Torvitec.App.Core.InAppMessage;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.Common;
using Torvitec.BleApp.Core.WebApi;
using Torvitec.Core;
using MvvmCross;
using MvvmCross.IoC;
using System.Threading.Tasks;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;
using System.Linq;
using LogLevel = NLog.LogLevel;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Extensions.Logging;

namespace Torvitec.BleApp.Core.Setups
{
    public abstract class CoreSetup
    {
        /// <summary>
        /// Base name and extension of the main log file; InitializeLogging builds both the live
        /// file name and the archive names from them.
        /// </summary>
        public const string MainLogName = "all";
        public const string LogFileExtension = "log";

        public abstract void RegisterPlugins(IMvxIoCProvider ioc);
        protected abstract void InitializeBlueConnectLibrary(IMvxIoCProvider ioc);

        /// <summary>
        /// Uses the global MvvmCross provider; the overload that takes an IMvxIoCProvider lets a
        /// caller pass a different container.
        /// </summary>
        public void Initialize()
        {
            Initialize(Mvx.IoCProvider.Resolve<IMvxIoCProvider>());
        }

        public virtual void Initialize(IMvxIoCProvider ioc)
        {
            Guard.NotNull(ioc, nameof(ioc));

            // Logging resolves IPathProvider, so the host must register it before Initialize runs.
            InitializeLogging(ioc);
            RegisterPlugins(ioc);
            // The HTTP logging handler needs an ILogger singleton already present.
            // InitializeStorages resolves IStorageService and comes after the service
            // registrations.
            RegisterHttpLoggingHandler(ioc);
            IntializeMauiEssentials(ioc);
            RegisterServicesAsSingleton();
            InitializeBlueConnectLibrary(ioc);
            InitializeStorages(ioc);
            InitializeTaskErrorHandler();

            InitializeFactories(ioc);
            RegisterAnalyticsServices(ioc);
            ConstructAndRegisterDeviceSettingsManager(ioc);
            RegisterInAppMessageProvider(ioc);
        }

        private void RegisterInAppMessageProvider(IMvxIoCProvider ioc)
        {
            // The factory runs on the first resolve of IInAppMessageApi, so IApiProviderService
            // only has to be resolvable by then, not at registration time.
            ioc.LazyConstructAndRegisterSingleton<IInAppMessageApi>(() => { return ioc.Resolve<IApiProviderService>().GetInAppMessageApi(); });
        }

        private void IntializeMauiEssentials(IMvxIoCProvider ioc)
        {
            ioc.RegisterSingleton<IShare>(Microsoft.Maui.ApplicationModel.DataTransfer.Share.Default);
            ioc.RegisterSingleton<IEmail>(Microsoft.Maui.ApplicationModel.Communication.Email.Default);
        }

        public void RegisterServicesAsSingleton()
        {
            // Scans the creatable types of both assemblies whose names end in Service and drops
            // three excluded service families. Each remaining type is registered under every
            // interface it implements as a lazy singleton, built on first resolve. For example, a
            // FooService implementing IFooService is constructed when IFooService is first
            // resolved. Registration goes to the global Mvx.IoCProvider.
            Mvx.IoCProvider.RegisterAsLazySingleton(CoreProject.Assembly.CreatableTypes().Union(Project.Assembly.CreatableTypes())
                                                                .EndingWith("Service")
                                                                   .Where(type => typeof(IBluetoothLowEnergyAvailabilityService).IsAssignableFrom(type) == false)
                                                                   .Where(type => typeof(IMvxExtendedNavigationService).IsAssignableFrom(type) == false)
                                                                   .Where(type => typeof(IEssentialsDeviceInfoService).IsAssignableFrom(type) == false)
                                                                   .AsInterfaces());
        }

        /// <summary>
        /// Resolving these three lazy singletons makes their constructors run now rather than on
        /// first use; the returned instances are discarded and the container keeps them.
        /// </summary>
        public void InitializeRunningServices()
        {
            var ioc = Mvx.IoCProvider;

            ioc.Resolve<IBackupService>();
            ioc.Resolve<IMissingLoginService>();
            ioc.Resolve<ICloseRangeCommandsService>();
        }

        private void InitializeLogging(IMvxIoCProvider ioc)
        {
            var pathProvider = ioc.Resolve<IPathProvider>();

            // Each line shows the date, then the level, then the thread id after the @, then the
            // message.
            const string layout = "${date} ${level}@${threadid} ${message}";

            LoggingConfiguration config = new LoggingConfiguration();

            config.AddTarget(new ConsoleTarget(@"console") { Layout = layout });

            config.AddRule(LogLevel.Trace, LogLevel.Fatal, @"console");

            // OpenFileCacheTimeout closes a cached file handle after this many seconds even with
            // KeepFileOpen set; QueueLimit caps how many events the async wrapper holds.
            const int OpenFileCacheTimeoutInSeconds = 30;
            const int MaxArchiveFiles = 30; // the number of days to keep logs!
            const int QueueLimit = 10000;

            // The file rolls over daily and keeps at most MaxArchiveFiles archives, whose names
            // replace {###} with a padded sequence number, such as all_001.log beside all.log.
            // Once QueueLimit events are waiting, Block makes the logging thread wait instead of
            // dropping events.
            config.AddTarget(new AsyncTargetWrapper("file", new FileTarget            // asynchronous logging strongly reduces performance issues, e.g. when pressing the stop button in control when the appliance is driving
            {
                Layout = layout,
                MaxArchiveFiles = MaxArchiveFiles,
                FileName = $"{pathProvider.LogPath}/{MainLogName}.{LogFileExtension}",
                ArchiveFileName = $"{pathProvider.LogPath}/{MainLogName}_{{###}}.{LogFileExtension}",
                // NLog 6 numbers archives in sequence and writes from one process only, as
                // ArchiveNumbering = Sequence and ConcurrentWrites = false asked of older versions.
                ArchiveEvery = FileArchivePeriod.Day,
                KeepFileOpen = true, // Keeping the file open increases performance! 
                CreateDirs = true,
                OpenFileCacheTimeout = OpenFileCacheTimeoutInSeconds
            }) { QueueLimit = QueueLimit, OverflowAction = AsyncTargetWrapperOverflowAction.Block });

            // Both targets receive the full range from Trace to Fatal, so no level is filtered
            // out.
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, @"file");

            // apply config :-)
            LogManager.Configuration = config;
        }

        private void InitializeStorages(IMvxIoCProvider ioc)
        {
            ioc.Resolve<IStorageService>().Initialize(ioc);
        }

        private void ConstructAndRegisterDeviceSettingsManager(IMvxIoCProvider ioc)
        {
            // Registered under its concrete type and constructed on first resolve.
            ioc.LazyConstructAndRegisterSingleton<DeviceSettingsManager, DeviceSettingsManager>();
        }

        private void InitializeTaskErrorHandler()
        {
            // Situations of conflicts: (1) There is an exception within a MvxHost Construction method AND (2) There are unobserved (awaited?) tasks that throw an exception
            // Then: All unobserved tasks are written to this exception handler. We would miss MvxHost specific exceptions

            // Alternative solution for Visual Studio: (Seem only to work for emulator and simulator?) Set/Check the option "Managed code/On Thrown /System/System.Threading.Tasks.TaskSchedulerException"

            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        /// <summary>
        /// Marks each unobserved task exception as observed so the runtime does not escalate it;
        /// nothing is logged, so such exceptions end here.
        /// </summary>
        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
        }

        private void InitializeFactories(IMvxIoCProvider ioc)
        {
            // A method group is passed instead of a call, which selects the Func overload: the
            // factory is constructed on first resolve, not at registration.
            ioc.RegisterSingleton<IApplianceConnectivityFactory>(ioc.IoCConstruct<ApplianceConnectivityFactory>);
        }

        private void RegisterAnalyticsServices(IMvxIoCProvider ioc)
        {
            ioc.LazyConstructAndRegisterSingleton<IDiagnosticsDataService, DiagnosticsDataService>();
        }

        private void RegisterHttpLoggingHandler(IMvxIoCProvider ioc)
        {
            // Requires an ILogger singleton registered before Initialize; the same handler
            // instance is then registered under its concrete type.
            var httpLoggingHandler = new HttpWebApiLoggingHandler(ioc.GetSingleton<ILogger>());
            ioc.RegisterSingleton(httpLoggingHandler);
        }
    }
}
