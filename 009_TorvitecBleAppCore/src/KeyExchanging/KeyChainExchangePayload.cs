/*
 * Extends the key chain exchange with the appliance name, device kind, channel settings and key
 * name. It adds a fixed version stamp serialized under the __VERSION property.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BleApp.Core.Models;
using SAL.BlueConnect.API.Devices.Config;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Torvitec.BleApp.Core.KeyExchanging;

public class KeyChainExchangePayload : KeyChainExchange
{
  /// <summary>
  /// The property has no setter, so System.Text.Json writes it but does not read it back when
  /// deserializing.
  /// </summary>
  [JsonPropertyName(VersionPropertyName)]
  public uint Version { get; } = 2;
  public const string VersionPropertyName = "__VERSION";
  [JsonConverter(typeof(NonemptyStringJsonConverter<ApplianceName>))]
  public ApplianceName ApplianceName { get; set; }
  public DeviceKind DeviceKind { get; set; }
  public List<ChannelExchange> Channels { get; set; }
  [JsonConverter(typeof(NonemptyStringJsonConverter<KeyName>))]
  public KeyName KeyName { get; set; }
}
