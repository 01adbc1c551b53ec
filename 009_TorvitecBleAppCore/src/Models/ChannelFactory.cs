/*
 * Turns device actions into channels for one product. CreateDefaultChannels takes the actions
 * granted by a device's Bluetooth service, and SetDefaultChannels replaces an appliance's channels
 * with ones built from the given actions. Both go through CreateChannels, which gives each channel
 * a new id, a translated name from DefaultNameForChannel and, when the channel defaults service
 * knows the product and action, that entry's category and enabled state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Localization;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using SAL.BlueConnect.API.Devices.Info;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Makes the channels of an appliance from the device actions granted to it, with the
    /// product's default name, category and state for each.
    /// </summary>
    public class ChannelFactory
    {
        private readonly Product _product;
        private readonly IMvxLanguageBinder _translations;
        private readonly IChannelDefaultsService _channelDefaults;

        public ChannelFactory(Product product, IMvxLanguageBinder translations, IChannelDefaultsService channelDefaults)
        {
            Guard.NotNull(translations, nameof(translations));
            Guard.NotNull(channelDefaults, nameof(channelDefaults));

            _product = product;
            _translations = translations;
            _channelDefaults = channelDefaults;
        }

        public IList<IChannel> CreateDefaultChannels(IDevice device)
        {
            Guard.NotNull(device, nameof(device));
            // A device whose service grants no list gets an empty channel list instead of a null
            // reference.
            return CreateChannels(device.DeviceId, device.BluetoothService.GrantedChannels ?? new List<DeviceAction>());
        }

        public void SetDefaultChannels(IAppliance appliance, IEnumerable<DeviceAction> grantedChannels)
        {
            Guard.NotNull(appliance, nameof(appliance));
            appliance.Channels = CreateChannels(appliance.DeviceId, grantedChannels);
        }

        /// <summary>
        /// The text "channel_name_{product}_{action}" where the product names its channels, else
        /// "channel_name_{action}".
        /// </summary>
        public string DefaultNameForChannel(DeviceAction action)
        {
            var productKey = $"channel_name_{ProductTextKey}_{action}";
            // Products without their own texts skip the lookup. A product text that is empty, or
            // that equals its own key (as a binder returns for a missing text), falls back to the
            // generic key. For example, a SilentDrive product tries
            // "channel_name_silentdrive_{action}" first, then "channel_name_{action}".
            var productName = ProductTextKey == null ? null : _translations.GetText(productKey);
            return string.IsNullOrEmpty(productName) || productName == productKey
                ? _translations.GetText($"channel_name_{action}")
                : productName;
        }

        private string ProductTextKey
        {
            get
            {
                // Matches on the lowered enum name, so every product whose name contains
                // "supramatic" shares the "supramatic" texts.
                var product = _product.ToString().ToLowerInvariant();
                if (product.Contains("supramatic")) return "supramatic";
                if (product.Contains("silentdrive")) return "silentdrive";
                return null;
            }
        }

        private IList<IChannel> CreateChannels(Guid deviceId, IEnumerable<DeviceAction> actions)
        {
            return actions.Select(action =>
            {
                // Without defaults, the channel is enabled and its category is Other.
                var hasDefaults = _channelDefaults.TryGetDefaultsFor(_product, action, out var defaults);
                // Priority is the action's value cast through uint to int, so an action of
                // 0x80000000 gives int.MinValue. The Priority setter already sets Changed, so the
                // explicit Changed = true keeps the channel marked for storing either way.
                return (IChannel)new Channel(Guid.NewGuid(), deviceId, action)
                {
                    Name = new ChannelName(DefaultNameForChannel(action)),
                    Category = hasDefaults ? defaults.ChannelCategory : Torvitec.App.Core.Models.DiagnosticModels.ChannelCategory.Other,
                    IsEnabled = !hasDefaults || defaults.IsEnabled,
                    // The priority of a channel is its action, as the database migration sets it.
                    Priority = (int)(uint)action,
                    Changed = true
                };
            }).ToList();
        }
    }
}
