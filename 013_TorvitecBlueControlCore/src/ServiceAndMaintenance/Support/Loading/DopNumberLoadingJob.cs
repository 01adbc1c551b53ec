/*
 * Reads the device's DOP number and wraps it as a single-item list for the DopNumber content type.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Loading;
using Torvitec.App.Core.BlueConnect.Api;
using Torvitec.App.Core.BlueConnect.Api.Devices;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading
{
    public class DopNumberLoadingJob : ContentLoadJob<DetailedControlInformationType, DopNumberViewModel>
    {
        public DopNumberLoadingJob(IAsyncDevice device)
            : base(device) { }

        /// <inheritdoc />
        protected override DetailedControlInformationType LoadedType => DetailedControlInformationType.DopNumber;

        /// <inheritdoc />
        public override async Task<IReadOnlyList<DopNumberViewModel>> LoadAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                string dopNumber = await Device.GetDOPNumberAsync().ConfigureAwait(false);
                return new List<DopNumberViewModel>{ new DopNumberViewModel(dopNumber) };
            }
            catch (ErrorException)
            {
                // An ErrorException from the device gives null, not an empty list, so callers must
                // treat null as no DOP number. Any other exception propagates.
                return null;
            }
        }
    }
}
