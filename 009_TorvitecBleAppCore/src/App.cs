using MvvmCross;
using MvvmCross.ViewModels;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Setups;

namespace Torvitec.BleApp.Core
{
    /// <summary>
    /// Holds the setup the running app was initialized with.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// The app's <see cref="CoreSetup"/>, set by <see cref="App{TAppStart}.Initialize"/>.
        /// </summary>
        public static object Setup { get; internal set; }
    }

    /// <summary>
    /// The MvvmCross application: runs the app setup, then registers <typeparamref name="TAppStart"/>
    /// as the app start.
    /// </summary>
    public sealed class App<TAppStart> : MvxApplication
        where TAppStart : class, IMvxAppStart, new()
    {
        public override void Initialize()
        {
            base.Initialize();

            // The setup resolves the configuration first, so it must be registered before.
            if (!Mvx.IoCProvider.CanResolve<IApplicationConfiguration>())
            {
                Mvx.IoCProvider.RegisterSingleton<IApplicationConfiguration>(new ApplicationConfiguration());
            }

            var setup = new AppSetup();
            App.Setup = setup;
            setup.Initialize();

            RegisterAppStart(new TAppStart());
        }
    }
}
