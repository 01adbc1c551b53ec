/*
 * Registers the stage construction service as a lazy singleton and binds the Share plugin's IShare
 * to MainThreadShare; RegisterType creates a new MainThreadShare on each resolve.
 */
namespace Torvitec.BlueControl.Core.Setups
{
    using Torvitec.App.Core;
    using Torvitec.App.Core.Setups;
    using Torvitec.BlueControl.Core.Pipelining;
    using Torvitec.BlueControl.Core.Services;
    using MvvmCross.IoC;
    using Plugin.Share;
    using Plugin.Share.Abstractions;

    public class ServicesSetup : IComponentSetup
    {
        public void Initialize(IMvxIoCProvider ioc)
        {
            ioc.LazyConstructAndRegisterSingleton<IStageConstructionService, StageConstructionService>();

            ioc.RegisterType<IShare, MainThreadShare>();
        }
    }
}
