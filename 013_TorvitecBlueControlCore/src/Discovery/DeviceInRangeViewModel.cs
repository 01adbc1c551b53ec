/*
 * Shared base for the list entries of devices in range: holds the device, a bindable title given
 * by the subclass and a subtitle built once from the device's control and device identifiers.
 * Title and Subtitle raise change notifications through SetProperty, so a subclass can relabel an
 * entry after construction.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;

namespace Torvitec.BlueControl.Core.Discovery
{
    public abstract class DeviceInRangeViewModel: BaseItemViewModel, ITitled
    {
        private string _title;
        private string _subtitle;

        protected DeviceInRangeViewModel(IDevice device, string title)
        {
            Guard.NotNull(device, nameof(device));
            Guard.NotNull(title, nameof(title));

            Model = device;
            _title = title;

            var (controlId, deviceId) = Model.WrapAsync().GetDeviceIdentifier();
            // Subtitle is computed only here, so later identifier changes do not update it.
            Subtitle = MenuConceptIndex.DeviceNameFor(controlId, deviceId, true, " ");
        }

        public IDevice Model { get;  }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }

        public override string ToString() => $"Device {Title} {Model.DeviceId}";
    }
}
