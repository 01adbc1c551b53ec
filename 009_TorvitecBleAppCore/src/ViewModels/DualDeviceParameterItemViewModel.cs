/*
 * Shows two settings as one item: the first property's value for parameter number 0, or else the
 * second property's values. Both menu groups are read together. The value label follows the first
 * property while its configured number is 0, and the second property otherwise. The title and
 * description come from the second property. Choosing a second-property value also writes 1 to the
 * first group; choosing the first entry writes only the first group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Torvitec.App.Core;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.Extensions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Menuconcept;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Connectivity;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Threading;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Plugin.InAppBilling;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class DualDeviceParameterItemViewModel : DeviceParameterItemViewModel
    {
        private DeviceSettingsProperty _secondDeviceSettingsProperty;

        public DualDeviceParameterItemViewModel(IAppliance appliance,
            DeviceSettingsProperty firstDeviceSettingsProperty,
            DeviceSettingsProperty secondDeviceSettingsProperty,
            IUserDialogs userDialogs,
            IAppliancesService appliancesService,
            IApplianceSettingsService settingsService,
            IApplianceConnectivityFactory applianceConnectivityFactory,
            IPermissionsService permissionsService,
            IDeviceScannerService deviceScannerService,
            IKeyChainService keyChainService,
            ILogger logger)
            : base(appliance, firstDeviceSettingsProperty, userDialogs, appliancesService, settingsService, applianceConnectivityFactory, permissionsService, deviceScannerService, keyChainService, logger)
        {
            // The base constructor has already set the labels from the first property; the lines
            // below replace them.
            _secondDeviceSettingsProperty = secondDeviceSettingsProperty;
            // Adds the second group, so every read returns both groups in one call.
            _menuGroupsToLoad.Add(_secondDeviceSettingsProperty.MenuGroup);

            // A configured number of 0 on the first property means its value is shown. Any other
            // number means the second property's value is shown.
            if (firstDeviceSettingsProperty.ConfiguredPropertyParameterNumber == 0)
            {
                ParameterValue = appliance.GetParameterValueLabel(_deviceSettingsProperty.MenuNumber, (short)_deviceSettingsProperty.ConfiguredPropertyParameterNumber);
            }
            else
            {
                ParameterValue = appliance.GetParameterValueLabel(_secondDeviceSettingsProperty.MenuNumber, (short)_secondDeviceSettingsProperty.ConfiguredPropertyParameterNumber);
            }

            ParameterLabel = appliance.GetMenuLabel(_secondDeviceSettingsProperty.MenuNumber);
            ParameterDescriptionLabel = appliance.GetMenuDescriptionLabel(_secondDeviceSettingsProperty.MenuNumber);
        }

        /// <summary>
        /// Unlike the base, this writes the group passed in, which the sheet callbacks supply.
        /// </summary>
        protected override async Task PersistSettingsToDeviceAsync(int value, byte menuGroup)
        {
            SortedDictionary<byte, SortedSet<short>> settings;

            using (await LockPersisting(ViewState.PersistingToDevice).ConfigureAwait(false))
            {
                settings = new SortedDictionary<byte, SortedSet<short>>();
                settings.Add(menuGroup, new SortedSet<short> { (short)value });

                // Choosing a second-property value also writes 1 to the first group, moving it off
                // 0. When read back that way, the label and the radio marks treat the second
                // property as active. Example: value 4 for the second group writes both groups,
                // with 1 for the first.
                if(menuGroup== _secondDeviceSettingsProperty.MenuGroup)
                {
                    settings.Add(_deviceSettingsProperty.MenuGroup, new SortedSet<short> { 1 });
                }

                try
                {
                    await _settingsService.WriteSettings(_appliance, settings).ConfigureAwait(false);
                    // Waits 150 ms, then reads both groups without taking the scanner lock again,
                    // because this scope holds it.
                    await Task.Delay(150);
                    await DoLoadSettingsFromDeviceAsync(false).ConfigureAwait(false);

                    if (State != ViewState.LoadError)
                        OnDeviceSettingsPersisted();
                }
                catch (Exception ex)
                {
                    OnDeviceSettingsPersistError(ex);
                }
            }
        }

        /// <summary>
        /// Takes the smallest value of each returned group for its own property, then picks the
        /// label source using the same 0 rule as the constructor.
        /// </summary>
        protected override void OnDeviceSettingsLoaded(SortedDictionary<byte, SortedSet<short>> rawSettings)
        {
            _rawSettingsLoaded = rawSettings;

            foreach (var rawSetting in rawSettings)
            {
                if (rawSetting.Key == _deviceSettingsProperty.MenuGroup)
                    _deviceSettingsProperty.SetConfiguredPropertyParameter(rawSetting.Value.First());

                if (rawSetting.Key == _secondDeviceSettingsProperty.MenuGroup)
                    _secondDeviceSettingsProperty.SetConfiguredPropertyParameter(rawSetting.Value.First());
            }

            ErrorMessage = null;

            if (_deviceSettingsProperty.ConfiguredPropertyParameterNumber == 0)
            {
                ParameterValue = _appliance.GetParameterValueLabel(_deviceSettingsProperty.MenuNumber, (short)_deviceSettingsProperty.ConfiguredPropertyParameterNumber);
            }
            else
            {
                ParameterValue = _appliance.GetParameterValueLabel(_secondDeviceSettingsProperty.MenuNumber, (short)_secondDeviceSettingsProperty.ConfiguredPropertyParameterNumber);
            }

            State = ViewState.AcceptingInput;
        }


        /// <summary>
        /// The first entry comes from the first property's first parameter and is checked while
        /// that property's number is 0. The second property's entries are checked only when that
        /// number is not 0, so a first-property 0 never shows a second-property check.
        /// </summary>
        protected override void RaiseChangeValueInteraction()
        {
            var config = new ActionSheetConfig();
            config.SetTitle(_appliance.GetMenuLabel(_secondDeviceSettingsProperty.MenuNumber));
            config.SetDestructive(Strings.CommonCancel);

            string image;
            if (_deviceSettingsProperty.ConfiguredPropertyParameterNumber == 0)
                image = "ic_radio_button_checked";
            else
                image = "ic_radio_button_unchecked";

            // First() throws when the first property has no parameters; this is not caught here.
            if (!_deviceSettingsProperty.Parameters.First().Text.Equals("Zurück"))
            {
                config.Add(_appliance.GetParameterValueLabel(_deviceSettingsProperty.MenuNumber, (short)_deviceSettingsProperty.Parameters.First().Value), () => DoSetValue(_deviceSettingsProperty.Parameters.First().Value, _deviceSettingsProperty.MenuGroup), image);
            }

            foreach (DeviceSettingsPropertyParameter value in _secondDeviceSettingsProperty.Parameters)
            {
                if (!value.Text.Equals("Zurück"))
                {
                    if (_secondDeviceSettingsProperty.ConfiguredPropertyParameterNumber == value.Value && _deviceSettingsProperty.ConfiguredPropertyParameterNumber!=0)
                        image = "ic_radio_button_checked";
                    else
                        image = "ic_radio_button_unchecked";

                    // Each callback writes its own captured value to the second group, which leads
                    // to the extra write of 1 to the first group.
                    config.Add(_appliance.GetParameterValueLabel(_secondDeviceSettingsProperty.MenuNumber, (short)value.Value), () => DoSetValue(value.Value, _secondDeviceSettingsProperty.MenuGroup), image);
                }
            }

            _userDialogs.ActionSheet(config);
        }
    }
}
