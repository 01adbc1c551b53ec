/*
 * Loads three overview rows for the connected device and tags them with the CommonInformation
 * overview type. The serial number is read through the Bluetooth service state property chain
 * without awaiting anything. The control unit version and then the display version are each
 * awaited from the device. The rows always come back in the same order: serial number, control
 * software, display software.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.App.Core.ViewModels;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Overview.Loading
{
    public class CommonInformationLoadJob : ContentLoadJob<OverviewType, BaseItemViewModel>
    {
        public CommonInformationLoadJob(IAsyncDevice device)
            : base(device) { }
        
        /// <inheritdoc />
        public override async Task<IReadOnlyList<BaseItemViewModel>> LoadAsync(CancellationToken cancellationToken = default)
        {
            ulong dataSerialNo = Device.UnderlyingDevice.BluetoothService.ServiceState.Data.SerialNumber.SerialNo;
            // The two version requests run one after the other, not in parallel. If either request
            // throws, the exception leaves LoadAsync and no list is returned.
            ControlVersion softwareVersionControl =
                await Device.GetVersionAsync(SoftwareVersion.CONTROL_UNIT).ConfigureAwait(false);
            ControlVersion softwareVersionDisplay =
                await Device.GetVersionAsync(SoftwareVersion.DISPLAY).ConfigureAwait(false);

            return new List<BaseItemViewModel>
            {
                // Item 1: Serial Number
                new ValueInfoViewModel(Strings.ServiceAndMaintenanceOverviewSerialnumber, dataSerialNo.ToString(CultureInfo.CurrentCulture)),
                // Item 2: Control software
                new ValueInfoViewModel(Strings.ServiceAndMaintenanceHeaderRowControlSoftwareVersion, softwareVersionControl),
                // Item 3: Display software
                new ValueInfoViewModel(Strings.ServiceAndMaintenanceHeaderRowDisplaySoftwareVersion, softwareVersionDisplay),
            };
        }
        
        /// <inheritdoc />
        protected override OverviewType LoadedType => OverviewType.CommonInformation;
    }
}
