/*
 * Starts discovery sessions; AddScanListener is marked obsolete in favour of StartDiscovery.
 */
using System;

namespace Torvitec.App.Core.BlueConnect.Api
{
	public interface IDeviceDiscovery
    {
        [Obsolete("Use " + nameof(StartDiscovery) + " instead")]
        IDisposable AddScanListener();

        IDeviceDiscoverer StartDiscovery();
	}
}
