/*
 * Completes the abstract setup for this app. It registers the dialog default texts when the
 * configuration allows platform plugins, plus the phone number utility and the camera permission.
 * Later in the base sequence it also registers the default device explorer provider. The base
 * Initialize calls RegisterPlugins early, so these registrations exist before later steps resolve
 * them.
 */
using Acr.UserDialogs;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.BleApp.Core.Configurations;
using MvvmCross.IoC;
using PhoneNumbers;

namespace Torvitec.BleApp.Core.Setups
{
    public sealed class AppSetup : CoreSetup
    {
        public override void RegisterPlugins(IMvxIoCProvider ioc)
        {
            // IApplicationConfiguration must already be in the container before Initialize, since
            // it is resolved here; when RegisterPlatformPlugins is false, the dialog defaults stay
            // unset.
            var configuration = ioc.Resolve<IApplicationConfiguration>();

            if (configuration.RegisterPlatformPlugins)
            {
                RegisterUserDialogsPlugin(ioc);
            }

            RegisterPhoneNumberPlugin(ioc);

            RegisterPermissions(ioc);
        }

        /// <summary>
        /// Sets process-wide static default button texts for each dialog type. The localized
        /// strings are read once here, so dialogs created later keep the texts of the culture
        /// active at this moment.
        /// </summary>
        private void RegisterUserDialogsPlugin(IMvxIoCProvider ioc)
        {
            AlertConfig.DefaultOkText = Strings.CommonConfirm;
            PromptConfig.DefaultOkText = Strings.CommonConfirm;
            PromptConfig.DefaultCancelText = Strings.CommonCancel;
            ActionSheetConfig.DefaultCancelText = Strings.CommonCancel;
            ConfirmConfig.DefaultYes = Strings.CommonYes;
            ConfirmConfig.DefaultNo = Strings.CommonNo;
            ConfirmConfig.DefaultOkText = Strings.CommonConfirm;
            ConfirmConfig.DefaultCancelText = Strings.CommonCancel;
            DatePromptConfig.DefaultOkText = Strings.CommonConfirm;
            DatePromptConfig.DefaultCancelText = Strings.CommonCancel;
            ProgressDialogConfig.DefaultCancelText = Strings.CommonCancel;
            LoginConfig.DefaultOkText = Strings.CommonConfirm;
            LoginConfig.DefaultCancelText = Strings.CommonCancel;
            TimePromptConfig.DefaultOkText = Strings.CommonConfirm;
            TimePromptConfig.DefaultCancelText = Strings.CommonCancel;
        }

        protected override void InitializeBlueConnectLibrary(IMvxIoCProvider ioc)
        {
            // IoCConstruct is called right away, so the provider is built at registration time
            // with its dependencies resolved from the container.
            ioc.RegisterSingleton<IDeviceExplorerProvider>(ioc.IoCConstruct<DefaultDeviceExplorerProvider>());
        }

        private void RegisterPhoneNumberPlugin(IMvxIoCProvider ioc)
        {
            // GetInstance returns the library's shared instance, which is registered under its
            // concrete type PhoneNumberUtil.
            var phoneNumberUtil = PhoneNumberUtil.GetInstance();
            ioc.RegisterSingleton(phoneNumberUtil);
        }

        private void RegisterPermissions(IMvxIoCProvider ioCProvider)
        {
            var cameraPermission = new CameraPermission();
            ioCProvider.RegisterSingleton<ICameraPermission>(cameraPermission);
        }
    }
}
