/*
 * Carries one channel's name, category, action and enabled flag through a key exchange. The
 * exporter fills it from an appliance's channels, and the importer matches it back by action.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.BleApp.Core.Models;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using System;

namespace Torvitec.BleApp.Core.KeyExchanging;

public class ChannelExchange
{
  public ChannelExchange(string name, ChannelCategory category, DeviceAction action, bool isEnabled)
  {
    Name = name;
    Category = category;
    Action = action;
    IsEnabled = isEnabled;
  }

  public DeviceAction Action { get; set; }
  public ChannelCategory Category { get; set; }
  public string Name { get; set; }
  public bool IsEnabled { get; set; }
}
