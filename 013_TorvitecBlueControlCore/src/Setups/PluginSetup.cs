/*
 * Registers the current instances of the permissions, user dialogs, device info, settings and
 * geolocation plugins as container singletons. It also sets the dialog library's default button
 * captions from localized strings. The five steps do not depend on each other's order. Later
 * consumers such as SettingsService receive these instances when they ask for the plugin
 * interfaces.
 */
namespace Torvitec.BlueControl.Core.Setups
{
    using Acr.UserDialogs;
    using Torvitec.App.Core;
    using Torvitec.App.Core.Setups;
    using Torvitec.BlueControl.Core.Localization;
    using MvvmCross.IoC;
    using Plugin.DeviceInfo;
    using Plugin.DeviceInfo.Abstractions;
    using Plugin.Geolocator;
    using Plugin.Geolocator.Abstractions;
    using Plugin.Permissions;
    using Plugin.Settings;
    using Plugin.Settings.Abstractions;

    public class PluginSetup : IComponentSetup
    {
        public void Initialize(IMvxIoCProvider ioc)
        {
            this.InitializePermissionsPlugin(ioc);
            this.InitializeUserDialogsPlugin(ioc);
            this.InitializeDeviceInfoPlugin(ioc);
            this.InitializeSettingsPlugin(ioc);
            this.InitializeGeoLocatorPlugin(ioc);
        }

        private void InitializePermissionsPlugin(IMvxIoCProvider ioc)
        {
            ioc.RegisterSingleton<Plugin.Permissions.Abstractions.IPermissions>(CrossPermissions.Current);
        }

        private void InitializeUserDialogsPlugin(IMvxIoCProvider ioc)
        {
            ioc.RegisterSingleton(UserDialogs.Instance);
            // The captions are static defaults copied from Strings at this moment, so any dialog
            // created without its own captions shows these texts, and a later language change does
            // not update them unless this runs again.
            AlertConfig.DefaultOkText = Strings.CommonOk;
            PromptConfig.DefaultOkText = Strings.CommonOk;
            PromptConfig.DefaultCancelText = Strings.CommonCancel;
            ActionSheetConfig.DefaultCancelText = Strings.CommonCancel;
            ConfirmConfig.DefaultYes = Strings.CommonYes;
            ConfirmConfig.DefaultNo = Strings.CommonNo;
            ConfirmConfig.DefaultOkText = Strings.CommonOk;
            ConfirmConfig.DefaultCancelText = Strings.CommonCancel;
            DatePromptConfig.DefaultOkText = Strings.CommonOk;
            DatePromptConfig.DefaultCancelText = Strings.CommonCancel;
            ProgressDialogConfig.DefaultCancelText = Strings.CommonCancel;
            LoginConfig.DefaultOkText = Strings.CommonOk;
            LoginConfig.DefaultCancelText = Strings.CommonCancel;
            TimePromptConfig.DefaultOkText = Strings.CommonOk;
            TimePromptConfig.DefaultCancelText = Strings.CommonCancel;
        }

        private void InitializeDeviceInfoPlugin(IMvxIoCProvider ioc)
        {
            // This registers Plugin.DeviceInfo's interface, a different type from the
            // Xamarin.Essentials IDeviceInfo that XamarinEssentialsSetup registers.
            ioc.RegisterSingleton(CrossDeviceInfo.Current);
        }

        private void InitializeSettingsPlugin(IMvxIoCProvider ioc)
        {
            ioc.RegisterSingleton(CrossSettings.Current);
        }

        private void InitializeGeoLocatorPlugin(IMvxIoCProvider ioc)
        {
            ioc.RegisterSingleton(CrossGeolocator.Current);
        }
    }
}
