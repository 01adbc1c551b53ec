/*
 * A command that callers fill through its properties, one by one or by copying an existing
 * appliance with TransferPropertiesFrom. Executing it builds a new appliance object and persists
 * it through the appliances service. With a source appliance, the software versions, product data
 * and engine type are carried over and Position stays as set. Without a source, the appliance is
 * placed after the highest known position. Every channel is marked changed before persisting, and
 * Appliance is set only once persisting succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.Commands;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Commands
{
    /// <summary>
    /// Builds an appliance from the properties set on the command and persists it as a known
    /// device; the persisted appliance is in <see cref="Appliance"/> afterwards.
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    public class CreateApplianceAsyncCommand : AsyncCommand
    {
        private readonly IAppliancesService _appliancesService;

        public CreateApplianceAsyncCommand(IAppliancesService appliancesService)
        {
            Guard.NotNull(appliancesService, nameof(appliancesService));
            _appliancesService = appliancesService;
        }

        public Guid DeviceId { get; set; }

        public Guid? InternalId { get; set; }

        public ApplianceName Name { get; set; }

        public DateTimeOffset? LatestProximityTimestamp { get; set; }

        /// <summary>
        /// Defaults to an empty list; a null set later becomes a new empty list at execution.
        /// </summary>
        public IList<IChannel> Channels { get; set; } = new List<IChannel>();

        public IApplianceUserConfiguration Configuration { get; set; }

        public int Position { get; set; }

        /// <summary>
        /// Set only after persisting, so a failed run leaves the previous value, null before any
        /// success.
        /// </summary>
        public IAppliance Appliance { get; private set; }

        /// <summary>
        /// Set only by TransferPropertiesFrom and never reset, so a reused command keeps copying
        /// from the last source.
        /// </summary>
        private IAppliance _source;

        /// <summary>
        /// Takes over everything of an existing appliance, so only what is set afterwards differs.
        /// </summary>
        public void TransferPropertiesFrom(IAppliance appliance)
        {
            Guard.NotNull(appliance, nameof(appliance));

            _source = appliance;
            DeviceId = appliance.DeviceId;
            InternalId = appliance.InternalId;
            // A name of another type is rebuilt from its text, so the property holds an
            // ApplianceName.
            Name = appliance.Name as ApplianceName ?? new ApplianceName(appliance.Name.ToString());
            LatestProximityTimestamp = appliance.LatestProximityTimestamp;
            // The list is shared, not copied, so the Changed flags set at execution land on the
            // source's channels too.
            Channels = appliance.Channels;
            Configuration = appliance.UserConfiguration;
            Position = appliance.Position;
        }

        protected override bool CanExecuteImpl(object parameter) => true;

        private async Task ExecuteAsyncCore()
        {
            // DeviceId and Name are both required before anything is built.
            Guard.NotEmpty(DeviceId, nameof(DeviceId));
            Guard.NotNull(Name, nameof(Name));

            var appliance = new Appliance(DeviceId, Name, Position, Configuration)
            {
                LatestProximityTimestamp = LatestProximityTimestamp,
                Channels = Channels ?? new List<IChannel>(),
            };

            // Without an internal id, the appliance keeps whatever its constructor gave it.
            if (InternalId != null)
            {
                appliance.InternalId = InternalId;
            }

            // Without a source, the position becomes one past the highest known position: known
            // positions 0, 1 and 4 give 5, and no known devices give 0.
            if (_source != null)
            {
                appliance.SoftwareVersionControlUnit = _source.SoftwareVersionControlUnit;
                appliance.SoftwareVersionDisplay = _source.SoftwareVersionDisplay;
                appliance.ProductClass = _source.ProductClass;
                appliance.ProductId = _source.ProductId;
                appliance.EngineType = _source.EngineType;
            }
            else
            {
                // A new appliance goes to the end of the list.
                appliance.Position = _appliancesService.KnownDevices.Select(a => a.Position + 1).DefaultIfEmpty(0).Max();
            }

            // Channels of a new appliance are stored along with it.
            foreach (var channel in appliance.Channels)
            {
                channel.Changed = true;
            }

            // If persisting throws, the exception leaves the command and Appliance keeps its old
            // value.
            await _appliancesService.PersistKnownDeviceAsync(appliance).ConfigureAwait(false);
            Appliance = appliance;
        }

        protected override Task ExecuteAsyncImpl(object parameter) => ExecuteAsyncCore();
    }
}
