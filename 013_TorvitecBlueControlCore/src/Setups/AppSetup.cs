/*
 * Adds plugin, Xamarin.Essentials, BlueConnect library, services and culture components after the
 * base's logging and error-handler components, in that order.
 */
namespace Torvitec.BlueControl.Core.Setups
{
    using Torvitec.App.Core.Setups;

    public sealed class AppSetup : CoreSetup
    {
        protected override void AddSetupComponents(ComponentsSetup setup)
        {
            base.AddSetupComponents(setup);

            setup.Add<PluginSetup>().Add<XamarinEssentialsSetup>().Add<BlueConnectLibrarySetup>().Add<ServicesSetup>().Add<CultureSetup>();
        }
    }
}
