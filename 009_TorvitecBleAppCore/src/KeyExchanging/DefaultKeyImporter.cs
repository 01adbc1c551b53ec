/*
 * Turns a received key chain exchange into an appliance with its key. The payload's keys are
 * imported into the shared key chain first. Then the first device and its first key are read back,
 * the appliance name is settled, and a position and channels are derived from the known devices.
 * Exported channel settings are laid over those channels.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking;
using Torvitec.App.Core.Extensions.System;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Devices.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.KeyExchanging;

internal class DefaultKeyImporter : IKeyImporting
{
  private readonly IDeviceExplorer _deviceExplorer;
  private readonly IDeviceMocker _deviceMocker;
  private readonly IAppliancesService _appliancesService;
  private readonly IMvxIoCProvider _iocProvider;
  private readonly ILogger _logger;

  public DefaultKeyImporter(
    IDeviceExplorerProvider deviceExplorerProvider,
    IAppliancesService appliancesService,
    IMvxIoCProvider iocProvider,
    ILogger logger)
  {
    Guard.NotNull(deviceExplorerProvider, nameof(deviceExplorerProvider));
    Guard.NotNull(appliancesService, nameof(appliancesService));
    Guard.NotNull(iocProvider, nameof(iocProvider));
    Guard.NotNull(logger, nameof(logger));

    _deviceExplorer = deviceExplorerProvider.DeviceExplorer;
    _deviceMocker = deviceExplorerProvider.DeviceMocker;
    _appliancesService = appliancesService;
    _iocProvider = iocProvider;
    _logger = logger;
  }

  public Task<ImportedKey> Import(KeyChainExchangePayload exchange)
  {
    Guard.NotNull(exchange, nameof(exchange));

    var keyChain = _deviceExplorer.KeyChain;
    // Any failure while importing keys is rethrown as KeyExchangeException with the original as
    // inner exception, so callers see one exception type.
    try
    {
      keyChain.ImportKeys(exchange);
    }
    catch (Exception e)
    {
      throw new KeyExchangeException($"Failed to load a key exchange", e);
    }

    // Only the first device and its first key are used by the rest of this method.
    var importedDevice = exchange.Devices.FirstOrDefault();
    if (importedDevice is null)
    {
      throw new KeyExchangeException("Failed to load a key exchange: No device was loaded");
    }
    var importedKey = importedDevice.Keys.FirstOrDefault();
    if (importedKey is null)
    {
      throw new KeyExchangeException("Failed to load a key exchange: No key was loaded");
    }
    // Guid.Parse throws FormatException if the exported key id isn't a GUID string, and that
    // exception is not wrapped.
    Guid keyId = Guid.Parse(importedKey.KeyId);

    Guid deviceId = importedDevice.DeviceId;
    ApplianceName applianceName;
    try
    {
      // The payload's name wins. Without it the device name is converted, and a device name
      // rejected by ApplianceName ends up as ApplianceName.Unnamed with an information log instead
      // of failing the import.
      applianceName = exchange.ApplianceName ?? (ApplianceName)importedDevice.DeviceName;
    }
    catch (InvalidApplianceNameException)
    {
      try
      {
        applianceName = (ApplianceName)importedDevice.DeviceName;
      }
      catch (InvalidApplianceNameException)
      {
        _logger.LogInformation(
          $"The device name \"{importedDevice.DeviceName}\" from a key exchange is invalid. " +
          $"Using unnamed device name instead");
        applianceName = ApplianceName.Unnamed;
      }
    }
    var applianceUserConfiguration = ApplianceUserConfiguration.ForDeviceKind(exchange.DeviceKind);

    // GetPositionForNewDevice runs here, before CreateChannels, and refreshes KnownDevices.
    // CreateChannels then reads that list without fetching it again.
    var appliance = new Appliance(deviceId,
                                  applianceName,
                                  position: GetPositionForNewDevice(deviceId),
                                  applianceUserConfiguration);
    var authenticationKey = keyChain.KeysByDeviceID(deviceId).FirstOrDefault(k => k.Id == keyId);
    CreateChannels(appliance, importedDevice);
    if (exchange.Channels is not null)
    {
      RestoreChannels(appliance.Channels, exchange.Channels);
    }
    KeyInfo keyInfo = null;
    // Key info exists only when the payload names the key. Its id combines the key id with the
    // device id.
    if (exchange.KeyName is not null)
    {
      keyInfo = new(
        id: authenticationKey.Id.Combine(appliance.DeviceId),
        keyId: authenticationKey.Id,
        applianceId: appliance.DeviceId,
        name: exchange.KeyName
      );
    }
    return Task.FromResult<ImportedKey>(new(appliance, authenticationKey, keyInfo));
  }

  /// <summary>
  /// A device already known keeps its position, and a new one goes after all known devices.
  /// Example: with three known devices and none matching, the result is 3.
  /// </summary>
  private int GetPositionForNewDevice(Guid deviceId)
  {
    _appliancesService.FetchKnownDevicesBlocking();

    var knownDevice = _appliancesService.KnownDevices.FirstOrDefault(a => a.DeviceId == deviceId);
    if (knownDevice is not null)
    {
      return knownDevice.Position;
    }

    return _appliancesService.KnownDevices.Count;
  }

  private void CreateChannels(Appliance appliance, DeviceExchange importedDevice)
  {
    var deviceId = appliance.DeviceId;
    var knownDevice = _appliancesService.KnownDevices.FirstOrDefault(a => a.DeviceId == deviceId);
    // A known device's channels are reused as they are, and no default channels are built.
    if (knownDevice is not null)
    {
      appliance.Channels.AddRange(knownDevice.Channels);
      return;
    }

    IEnumerable<DeviceAction> grantedChannels;
    // For mock devices the granted channels come from the mock device itself, which is disposed
    // once read. Real devices are resolved by serial number, and a null result counts as no
    // granted channels.
    if (_deviceMocker is not null && _deviceMocker.IsMock(deviceId))
    {
      using var mockDevice = _deviceExplorer.DeviceById(deviceId);
      grantedChannels = mockDevice.BluetoothService.GrantedChannels;
    }
    else
    {
      grantedChannels = _deviceExplorer.GrantedChannelsForDeviceId(importedDevice.SerialNumber);
    }

    // The IoC container builds the ChannelFactory with the product type as its "product" argument,
    // and the factory then fills the appliance's default channels.
    new Dictionary<string, object>
    {
      ["product"] = appliance.UserConfiguration.GetAccordingProductType()
    }
    .Use(_iocProvider.IoCConstruct<ChannelFactory>)
    .SetDefaultChannels(appliance, grantedChannels ?? new List<DeviceAction>());
  }

  private void RestoreChannels(IList<IChannel> localChannels, IList<ChannelExchange> importedChannels)
  {
    // A count mismatch is only logged. Matching below is by action, so a channel present on just
    // one side gets no imported settings.
    if (localChannels.Count != importedChannels.Count)
    {
      _logger.LogWarning("Count of imported channels differs from the local count.");
    }
    Dictionary<DeviceAction, ChannelExchange> importedChannelsLookup = new();
    // Dictionary.Add throws ArgumentException if two imported channels share an action.
    importedChannels.Each(ic =>
    {
      importedChannelsLookup.Add(ic.Action, ic);
    }).ToList();

    foreach (var localChannel in localChannels)
    {
      // Matched local channels take the imported name, category and enabled flag. Unmatched ones
      // keep their values and log a warning.
      if (importedChannelsLookup.TryGetValue(localChannel.Action, out var importedChannel))
      {
        localChannel.Name = (ChannelName)importedChannel.Name;
        localChannel.Category = importedChannel.Category;
        localChannel.IsEnabled = importedChannel.IsEnabled;
      }
      else
      {
        _logger.LogWarning($"No channel exchange found for {localChannel.Action}");
      }
    }
  }
}
