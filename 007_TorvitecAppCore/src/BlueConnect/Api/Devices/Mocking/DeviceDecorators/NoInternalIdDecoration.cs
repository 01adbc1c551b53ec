/*
 * Wraps a mock device so that it reports an empty InternalId, and sets the wrapped device's
 * callback behaviour to Fail.
 */
using System;
using Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.Configuration;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;

public class NoInternalIdDecoration : MockDecoration
{
  public NoInternalIdDecoration(IMockDevice device) : base(device)
  {
    Behaviour = CallbackBehaviour.Fail;
  }

  public override Guid InternalId => Guid.Empty;
}
