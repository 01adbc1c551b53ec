/*
 * Maps each product and device action to a fixed ChannelDefaults entry and uses that table to
 * decide whether a channel may raise notifications. When no entry exists, the channel's enabled
 * flag alone decides.
 */
namespace Torvitec.BleApp.Core.Services;

using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models.Settings.Devices;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.Info;
using Torvitec.App.Core.Models.DiagnosticModels;

public class ChannelDefaultsService : IChannelDefaultsService
{
    /// <summary>
    /// Nienhoff_5_0, HCE07635_0_0 and SKI_SKS_OPENER share identical entries, Nienhoff_4_0 has the
    /// same ones without LogData, and Nienhoff_3_0 has only Supply and Status; any product not
    /// listed has no defaults at all.
    /// </summary>
    private readonly Dictionary<Product, Dictionary<DeviceAction, ChannelDefaults>> _deviceDefaults = new()
    {
        [Product.Nienhoff_3_0] = new Dictionary<DeviceAction, ChannelDefaults>()
        {
            { DeviceAction.Supply, new(ChannelCategory.Supply, true) },
            { DeviceAction.Status, new(ChannelCategory.Supply, true) },
        },
        [Product.Nienhoff_4_0] = new Dictionary<DeviceAction, ChannelDefaults>()
        {
            { DeviceAction.Supply, new(ChannelCategory.Supply, true) },
            { DeviceAction.Status, new(ChannelCategory.Diagnostic, true, false) },
            { DeviceAction.DC_PWM, new(ChannelCategory.Temparature, true, false) },
            { DeviceAction.UmBatRead, new(ChannelCategory.LastError, true) },
            { DeviceAction.UmBatPower, new(ChannelCategory.Mission, true) },
        },
        [Product.Nienhoff_5_0] = new Dictionary<DeviceAction, ChannelDefaults>()
        {
            { DeviceAction.Supply, new(ChannelCategory.Supply, true) },
            { DeviceAction.Status, new(ChannelCategory.Diagnostic, true, false) },
            { DeviceAction.DC_PWM, new(ChannelCategory.Temparature, true, false) },
            { DeviceAction.UmBatRead, new(ChannelCategory.LastError, true) },
            { DeviceAction.UmBatPower, new(ChannelCategory.Mission, true) },
            { DeviceAction.LogData, new(ChannelCategory.LogData, true) },
        },
        [Product.HCE07635_0_0] = new Dictionary<DeviceAction, ChannelDefaults>()
        {
            { DeviceAction.Supply, new(ChannelCategory.Supply, true) },
            { DeviceAction.Status, new(ChannelCategory.Diagnostic, true, false) },
            { DeviceAction.DC_PWM, new(ChannelCategory.Temparature, true, false) },
            { DeviceAction.UmBatRead, new(ChannelCategory.LastError, true) },
            { DeviceAction.UmBatPower, new(ChannelCategory.Mission, true) },
            { DeviceAction.LogData, new(ChannelCategory.LogData, true) },
        },
        [Product.SKI_SKS_OPENER] = new Dictionary<DeviceAction, ChannelDefaults>()
        {
            { DeviceAction.Supply, new(ChannelCategory.Supply, true) },
            { DeviceAction.Status, new(ChannelCategory.Diagnostic, true, false) },
            { DeviceAction.DC_PWM, new(ChannelCategory.Temparature, true, false) },
            { DeviceAction.UmBatRead, new(ChannelCategory.LastError, true) },
            { DeviceAction.UmBatPower, new(ChannelCategory.Mission, true) },
            { DeviceAction.LogData, new(ChannelCategory.LogData, true) },
        },
    };

    public bool TryGetDefaultsFor(Product product, DeviceAction deviceAction, out ChannelDefaults channelDefaults)
    {
        // Both lookups must succeed; a known product without that action returns false just like
        // an unknown product.
        if (_deviceDefaults.TryGetValue(product, out var dictionary) && dictionary.TryGetValue(deviceAction, out channelDefaults))
        {
            return true;
        }

        // The out parameter must be assigned on every path, so a failed lookup yields the default
        // value.
        channelDefaults = default;
        return false;
    }

    /// <summary>
    /// With defaults, both their notification flag and the channel's enabled flag must be true; for
    /// example, a DC_PWM channel on Nienhoff_3_0 has no entry and depends only on IsEnabled.
    /// </summary>
    public bool IsAvailableForNotifications(Product product, IChannel channel)
    {
        Guard.NotNull(channel, nameof(channel));

        if (TryGetDefaultsFor(product, channel.Action, out var channelDefaults))
        {
            return channelDefaults.AvailableForNotifications && channel.IsEnabled;
        }

        return channel.IsEnabled;
    }
}
