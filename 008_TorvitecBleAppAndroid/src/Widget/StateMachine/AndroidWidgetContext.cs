/*
 * Execution context for widget-started commands, tagged with the Widget execution source. When no
 * IoC provider exists in the process, InitializeBLE registers the Bluetooth adapter, crypto, debug
 * and HTTP dependencies. It then creates the MvvmCross IoC provider and adds logging, device info
 * and path services, each only if it is missing. Dispose runs the base cleanup and, depending on
 * isRegisterInWidget, releases the process-wide IoC provider and dependency registrations.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.ExternalCommandStatemachine;
using Torvitec.BleApp.Core.Models;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using SAL.BlueConnect.API.Devices;
using UTIL.Crypto.Hashing;
using UTIL.DependencyService;
using Android.Content;
using HAL.Android.BluetoothLE;
using MvvmCross.UI;
using MvvmCross.Platforms.Android;

namespace Torvitec.BleApp.Android.Widget.StateMachine
{
    public class AndroidWidgetContext : ExternalCommandContextBase, IDisposable
    {
        /// <summary>
        /// Set only when InitializeBLE completed every step and registered the IoC provider itself.
        /// Dispose tears down the shared registrations only in that case.
        /// </summary>
        bool isRegisterInWidget;
        public AndroidWidgetContext(Context context) : base(ChannelExecutionSource.Widget)
        {
            AndroidContext = context;
        }

        /// <summary>
        /// Set by the constructor; it serves the feature check, the Bluetooth adapter and the path
        /// providers.
        /// </summary>
        public Context AndroidContext { get; internal set; } = null;
        public override void TrackExecutedChannel()
        {
            // Each call hands a new AndroidPathProvider for the stored Android context to the base
            // class's InitializeAmplitude.
            InitializeAmplitude(new Torvitec.App.Android.Services.AndroidPathProvider(AndroidContext));
        }

        public override void InitializeBLE()
        {
            // Where the app runs in this process, its setup has registered the platform
            // dependencies (a second central adapter throws "There can only be one!") and its
            // services; they stay the app's, and Dispose leaves them.
            if (Mvx.IoCProvider != null)
            {
                return;
            }

            try
            {
                // Devices that report the BLE feature get the Android central adapter and all
                // others get the emulator adapter, so an adapter is registered either way.
                if(AndroidContext.PackageManager.HasSystemFeature("android.hardware.bluetooth_le"))
                {
                    HAL.Android.BluetoothLE.CentralAdapter.RegisterDependency(new HAL.Android.BluetoothLE.CentralAdapter.CentralAdapterProperties(AndroidContext, false));
                }
                else
                {
                    Torvitec.App.Core.BlueConnect.BluetoothLE.EmulatorCentralAdapter.RegisterDependency();
                }

                HAL.Android.Debug.DebugConsole.RegisterDependency();
                HAL.Android.Crypto.Hashing.MD5Engine.RegisterDependency();
                HAL.Android.RSA.RSAEngine.RegisterDependency();
                HAL.Android.Crypto.Hashing.SHA256Engine.RegisterDependency();
                HAL.Crypto.Hashing.Checksum.CRC16ChecksumEngine.RegisterDependency();
                HAL.TransferClient.Http.HttpExchangeManager.RegisterDependency();
                // Creates the MvvmCross IoC provider; Mvx.IoCProvider is read right after this, so
                // the registrations below depend on this call.
                var _mvxIocProvider = MvxIoCProvider.Initialize(null);


                // True when the provider cannot yet resolve itself, meaning this call is the one
                // that registers it; the same value later decides whether Dispose tears things
                // down.
                var registeredProvider = !Mvx.IoCProvider.CanResolve<IMvxIoCProvider>();
                if (registeredProvider)
                {
                    Mvx.IoCProvider.RegisterSingleton(_mvxIocProvider);
                }

                if (!Mvx.IoCProvider.CanResolve<Microsoft.Extensions.Logging.ILoggerProvider>())
                {
                    // Registers an NLog logger provider only if none exists, then uses it to
                    // create and register a logger under the widget category name.
                    var loggerProvider =
                        Mvx.IoCProvider.ConstructAndRegisterSingleton<
                            Microsoft.Extensions.Logging.ILoggerProvider, NLog.Extensions.Logging.NLogLoggerProvider>();
                    var ilogger = loggerProvider.CreateLogger("Torvitec.BleApp.AndroidWidget");
                    Mvx.IoCProvider.RegisterSingleton(ilogger);
                }




                // Each of these services is added only if absent, so an entry registered earlier
                // is not replaced.
                if (!Mvx.IoCProvider.CanResolve<IEssentialsDeviceInfoService>())
                {
                    Mvx.IoCProvider.ConstructAndRegisterSingleton<IEssentialsDeviceInfoService, Torvitec.App.Android.Services.AndroidEssentialsDeviceInfoService>();
                }
                if (!Mvx.IoCProvider.CanResolve<IPathProvider>())
                {
                    Mvx.IoCProvider.RegisterSingleton<IPathProvider>(new Torvitec.App.Android.Services.AndroidPathProvider(AndroidContext));
                }
                // Reached only if no step threw. On an exception the message is logged and the
                // flag stays false. It is set only if this context registered the IoC provider.
                isRegisterInWidget = registeredProvider;
            }
            catch (Exception ex)
            {
                global::Android.Util.Log.Error("test", ex.Message);
            }
            // Logged after both success and a caught exception, but not when the early return is
            // taken.
            global::Android.Util.Log.Error("test", "init");
        }

        public void Dispose()
        {
            global::Android.Util.Log.Error("test", "Disposing");
            // The base cleanup runs first, whether or not this context owns the shared
            // registrations.
            base.Dispose();
            if (isRegisterInWidget)
            {
                // Disposes the IoC provider, then clears every DependencyService registration,
                // which includes the adapter and the engines registered in InitializeBLE.
                Mvx.IoCProvider.DisposeIfDisposable();
                global::Android.Util.Log.Error("test", "Disposing from Widget");
                DependencyService.UnregisterAll();
            }
        }
    }
}
