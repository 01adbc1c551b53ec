/*
 * Keeps a wrapped mock device showing up in scans by reporting it to the mocking device explorer
 * as found at once and then on a fixed period. The period is chosen once per instance, and
 * disposing stops the timer.
 */
using System;
using System.Threading;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceDecorators;

public class AlwaysDiscoveredDecoration : MockDecoration
{
	private readonly MockingDeviceExplorer _deviceExplorer;
	private readonly Timer _discoveredTimer;

	public AlwaysDiscoveredDecoration(MockingDeviceExplorer deviceExplorer, IMockDevice device)
		: base(device)
	{
		Guard.NotNull(deviceExplorer, nameof(deviceExplorer));
		_deviceExplorer = deviceExplorer;
		int minSeconds = (int)ContinuousScan.ScanTimeout.TotalSeconds;
		int maxSeconds = minSeconds * 3;
		// The period falls between one and three scan timeouts. For example, a 10 s timeout gives
		// a period between 10 s and 30 s.
		TimeSpan period = TimeSpan.FromSeconds(Rng.Next(minSeconds, maxSeconds));
		_discoveredTimer = new Timer(OnDiscovered, null, TimeSpan.Zero, period);
	}

	private void OnDiscovered(object state)
	{
		_deviceExplorer.NotifyDeviceFound(this);
	}

	protected override void Dispose(bool disposing)
	{
		_discoveredTimer.Dispose();
		base.Dispose(disposing);
	}
}
