/*
 * Discovers serial devices and wraps each one as a BiSecur2Device. A SeriellStreamExplorer reports
 * each found device through OnDeviceFound, which adds a wrapper to the current list.
 * GetAvailableSerialPorts runs one discovery pass and returns what was collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PAL.RemoteDevices;
using PAL.RemoteDevices.events;
using PAL.SeriellStream;
using UTIL.EventToTaskWrapper;
using UTIL.Helper;
using UTIL.StateReportHandling;

namespace SAL.BiSecur2Communication
{
    public class BiSecur2Explorer : IBiSecur2Explorer
    {
        #region members

        private readonly RemoteDeviceController _remoteDeviceController;
        private IList<BiSecur2Device> _remoteDevices;

        #endregion members

        #region events

        public event EventHandler<BiSecur2DeviceEventArgs> OnDeviceLost = (a, b) => { };

        #endregion

        public BiSecur2Explorer()
        {
            _remoteDeviceController = new SeriellStreamExplorer();
            _remoteDeviceController.OnDeviceFound += new EventHandler<RemoteDeviceEventArgs>(_remoteDeviceController_OnDeviceFound);
            _remoteDevices = new DisposableCollection<BiSecur2Device>();
        }

        private void _remoteDeviceController_OnDeviceFound(object sender, RemoteDeviceEventArgs e)
        {
            _remoteDevices.Add(new BiSecur2Device(e.Device));
        }

        public async Task<BiSecur2Device[]> GetAvailableSerialPorts()
        {
            // The finish handler is subscribed before StartDiscovery runs, so a discovery that
            // ends quickly still completes the await. The list is replaced first so devices from
            // an earlier pass are not returned again.
            await EventTaskWrapperExtension.FromEvent<EventArgs>()
                    .WithHandlerConversion<EventHandler>(handler => new EventHandler(handler.Invoke))
                    .Start(
                        handler => _remoteDeviceController.OnDiscoverFinished += handler,
                        () =>
                        {
                            _remoteDevices = new DisposableCollection<BiSecur2Device>();
                            _remoteDeviceController.StartDiscovery();
                        },
                        handler => _remoteDeviceController.OnDiscoverFinished -= handler, System.Threading.CancellationToken.None);
            
            // Copies the list into an array, so later discoveries do not change the returned
            // result.
            return _remoteDevices.ToArray();
        }
    }
}
