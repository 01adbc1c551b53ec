/*
 * Registers Xamarin.Essentials implementations as singletons under their Essentials interfaces.
 * The generic helper builds each implementation at once through its parameterless constructor. Its
 * constraints make the compiler reject an implementation that does not implement the interface or
 * lacks that constructor.
 */
namespace Torvitec.BlueControl.Core.Setups
{
    using Torvitec.App.Core;
    using Torvitec.App.Core.Setups;
    using MvvmCross.IoC;
    using Xamarin.Essentials.Implementation;
    using Xamarin.Essentials.Interfaces;

    public class XamarinEssentialsSetup : IComponentSetup
    {
        public void Initialize(IMvxIoCProvider ioc)
        {
            this.Register<IAppInfo, AppInfoImplementation>(ioc);
            this.Register<IClipboard, ClipboardImplementation>(ioc);
            this.Register<IDeviceInfo, DeviceInfoImplementation>(ioc);
            this.Register<IShare, ShareImplementation>(ioc);
            this.Register<IEmail, EmailImplementation>(ioc);
        }

        private void Register<TInterface, TImplementation>(IMvxIoCProvider ioc)
            where TInterface : class
            where TImplementation : TInterface, new() => ioc.RegisterSingleton<TInterface>(new TImplementation());
    }
}
