/*
 * Packs one appliance's device entry and a chosen authentication key into a key chain exchange
 * payload. The device entry comes from the shared key chain and gets the exported key appended,
 * plus the device's registration key for ENOCEAN_KEY keys. The appliance name, key name, kind and
 * channel settings travel alongside. The payload is complete on return, so the task is handed back
 * already finished.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.Config;
using SAL.BlueConnect.API.Keys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.KeyExchanging;

internal class DefaultKeyExporter : IKeyExporting
{
  private readonly IDeviceExplorer _deviceExplorer;

  public DefaultKeyExporter(IDeviceExplorerProvider deviceExplorerProvider)
  {
    Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
    _deviceExplorer = deviceExplorerProvider.DeviceExplorer;
  }

  public Task<KeyChainExchangePayload> Export(IAppliance appliance, AuthenticationKey key, string keyName)
  {
    Guard.NotNull(appliance, nameof(appliance));
    Guard.NotNull(key, nameof(key));

    Guid deviceId = appliance.DeviceId;
    IKeyChain keyChain = _deviceExplorer.KeyChain;

    DeviceExchange deviceExchange = keyChain.ExportDevice(appliance.DeviceId);
    deviceExchange.AddKey(key.ExportKey());

    // For ENOCEAN_KEY exports the device's registration key must be in the key chain. A null or
    // AuthenticationKey.Empty result throws, so no payload is produced without it.
    if (key.Type == KeyType.ENOCEAN_KEY)
    {
      var registrationKey = keyChain.RegistrationKeyForDevice(deviceId);
      if (registrationKey is null || ReferenceEquals(registrationKey, AuthenticationKey.Empty))
      {
        throw new InvalidOperationException($"Found no registration key for device {deviceId} in the key chain");
      }
      deviceExchange.AddKey(registrationKey.ExportKey());
    }

    // The name's Encoding.Default bytes are converted to UTF-8 and decoded as UTF-8 before being
    // cast back to ApplianceName.
    return Task.FromResult(new KeyChainExchangePayload
    {
      Devices = { deviceExchange },
      ApplianceName = (ApplianceName)Encoding.UTF8.GetString(
        Encoding.Convert(
          Encoding.Default,
          Encoding.UTF8,
          Encoding.Default.GetBytes(appliance.Name.ToString()))),
      KeyName = (KeyName)keyName,
      Channels = ChannelExchangesFor(appliance),
      DeviceKind = appliance.GetKind()
    });
  }

  /// <summary>
  /// Copies each channel into a ChannelExchange in the appliance's channel order. An appliance
  /// without channels yields an empty list, not null.
  /// </summary>
  private List<ChannelExchange> ChannelExchangesFor(IAppliance appliance)
  {
    return appliance.Channels.Select(c =>
      new ChannelExchange(c.Name.ToString(), c.Category, c.Action, c.IsEnabled))
      .ToList();
  }
}
