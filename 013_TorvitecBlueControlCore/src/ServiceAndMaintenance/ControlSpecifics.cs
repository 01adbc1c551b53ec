/*
 * Chooses between the dock leveller and door control variants of the service-and-maintenance
 * pieces for one connected context. These pieces are the section builders, the overview title, the
 * event-feed load jobs and the list of event types. Each decision reads the device identifier from
 * the context at call time, so the choice follows whatever device the context holds when a method
 * is called.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.BlueControl.Core.Contexts;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Extensions.System;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Pipelining;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Builders;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Loading;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class ControlSpecifics
    {
        private readonly IConnectionAwareContext _context;

        public ControlSpecifics(IConnectionAwareContext context)
        {
            Guard.NotNull(context, nameof(context));

            _context = context;
        }

        /// <summary>
        /// This is evaluated on every access by asking the device for its identifier; the answer is
        /// not cached.
        /// </summary>
        private bool IsDockLeveller => _context.Device.GetDeviceIdentifier().IsDockLeveller;

        public IControlInformationSectionBuilder CreateControlInformationSectionBuilder()
        {
            var menuConcept = _context.Lifecycle.MenuConcept;
            if (IsDockLeveller)
            {
                return new DockLevellerInformationSectionBuilder(menuConcept);
            }
            else
            {
                return new DoorControlInformationSectionBuilder(menuConcept);
            }
        }

        public IStatisticsSectionBuilder CreateStatisticsSectionBuilder()
        {
            if (IsDockLeveller)
            {
                return new DockLevellerStatisticsSectionBuilder();
            }
            else
            {
                return new DoorControlStatisticsSectionBuilder();
            }
        }

        public string GetControlOverviewTitle()
        {
            if (IsDockLeveller)
            {
                return Strings.ServiceAndMaintenanceHeaderDocklevellerControlInformation;
            }
            else
            {
                return Strings.ServiceAndMaintenanceHeaderControlInformation;
            }
        }

        /// <summary>
        /// Adds stages to the caller's builder in this order: daily rides, for door controls only,
        /// then maintenances, warnings and menu history, the last of which is given the context's
        /// lifecycle. The caller still has to configure and build the pipeline.
        /// </summary>
        public void AddEventFeedLoadJobs(PipelineBuilder builder)
        {
            if (!IsDockLeveller)
            {
                builder
                    .Add<DailyRidesLoadJob>();
            }
            
            builder
                .Add<MaintenancesLoadJob>()
                .Add<WarningsLoadJob>()
                .Add<MenuHistoryLoadJob>(_context.Lifecycle);
        }

        public IEnumerable<EventType> GetEventFeedTypes()
        {
            var values = EnumReflection.GetValues<EventType>().ToList();

            if (IsDockLeveller)
            {
                // List.Remove drops only the first DailyRide entry. For a door control, whatever
                // GetValues returns is passed through unchanged.
                values.Remove(EventType.DailyRide);
            }
            
            return values;
        }
    }
}
