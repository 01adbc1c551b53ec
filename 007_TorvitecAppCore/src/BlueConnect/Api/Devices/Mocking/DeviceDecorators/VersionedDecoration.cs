/*
 * Overrides only GetSoftwareVersion of a wrapped mock device, answering with a fixed control-unit
 * or display version when one was given.
 */
using System;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using SAL.BlueConnect.API.Devices;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;

/// <summary>
/// Reports the given firmware versions instead of the wrapped device's; a version left null is
/// answered by the wrapped device.
/// </summary>
public class VersionedDecoration : MockDecoration
{
	private readonly ControlVersion? _controlUnitVersion;
	private readonly ControlVersion? _displayVersion;

	public VersionedDecoration(IMockDevice device, ControlVersion? controlUnitVersion, ControlVersion? displayVersion)
		: base(device)
	{
		_controlUnitVersion = controlUnitVersion;
		_displayVersion = displayVersion;
	}

	public override void GetSoftwareVersion(SoftwareVersion softwareVersion = SoftwareVersion.DISPLAY,
	                                        Action<string>? onSoftwareVersionReceived = null,
	                                        Action<DeviceCommand, ErrorReport>? errorOccured = null)
	{
		// DEFAULT is answered with the control-unit version. Any other requested kind yields null
		// and so goes to the wrapped device.
		var version = softwareVersion switch
		{
			SoftwareVersion.DISPLAY => _displayVersion,
			SoftwareVersion.CONTROL_UNIT or SoftwareVersion.DEFAULT => _controlUnitVersion,
			_ => null,
		};

		if (version is null)
		{
			base.GetSoftwareVersion(softwareVersion, onSoftwareVersionReceived, errorOccured);
			return;
		}

		// With an override in place, the error callback is never invoked. The version's full text
		// goes to the success callback through Delayed.Execute, and a null callback is skipped.
		Delayed.Execute(() => onSoftwareVersionReceived?.Invoke(version.FullVersion));
	}
}
