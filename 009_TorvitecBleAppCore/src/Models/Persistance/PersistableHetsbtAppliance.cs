/*
 * Stores a HETSBT appliance as a row and rebuilds it. ForInstance refuses an UnknownAppliance and
 * flattens the name, proximity timestamp, notification settings, software version, product ids and
 * position. ToInstance parses these back into an Appliance that carries a
 * HetsbtApplianceUserConfiguration.
 */
namespace Torvitec.BleApp.Core.Models.Persistance
{
    using System;
    using System.Globalization;

    using Torvitec.App.Core.Interfaces;

    using SAL.DynamicStorage;

    /// <summary>
    /// Storage record of a HETSBT appliance (its table has one SoftwareVersion column).
    /// </summary>
    public class PersistableHetsbtAppliance : IStorageObject, IAppliancePersistable
    {
        public static PersistableHetsbtAppliance ForInstance(IAppliance appliance)
        {
            // An UnknownAppliance ends the save with InvalidOperationException, and no row is
            // produced.
            if (appliance is UnknownAppliance)
            {
                throw new InvalidOperationException($"Can't persist an instance of {nameof(UnknownAppliance)}");
            }

            // The as-cast gives null for a configuration of another type, and both notification
            // flags are then stored as 0.
            var configuration = appliance.UserConfiguration as ApplianceUserConfiguration;

            // A missing InternalId is stored as Guid.Empty, and the proximity timestamp as an
            // invariant-culture string, or null when absent, so ToInstance can parse it whatever
            // the phone's culture is.
            return new PersistableHetsbtAppliance
            {
                RowID = appliance.DeviceId,
                InternalId = appliance.InternalId ?? Guid.Empty,
                Name = appliance.Name.ToString(),
                LatestProximityTimestamp = appliance.LatestProximityTimestamp?.ToString(CultureInfo.InvariantCulture),
                SendNotifications = configuration?.SendNotifications == true ? 1 : 0,
                VibrateOnNotification = configuration?.VibrateOnNotification == true ? 1 : 0,
                SoftwareVersion = appliance.SoftwareVersionControlUnit,
                ProductClass = appliance.ProductClass,
                ProductId = appliance.ProductId,
                Position = appliance.Position
            };
        }

        public IAppliance ToInstance()
        {
            DateTimeOffset? latestProximityTimestamp = null;
            if (LatestProximityTimestamp != null)
            {
                // Parsing with the invariant culture matches the text ForInstance wrote; a null
                // column leaves the timestamp null.
                latestProximityTimestamp = DateTimeOffset.Parse(LatestProximityTimestamp, CultureInfo.InvariantCulture);
            }

            var configuration = new HetsbtApplianceUserConfiguration
            {
                SendNotifications = SendNotifications != 0,
                VibrateOnNotification = VibrateOnNotification != 0
            };

            // The int columns for product class and product id are narrowed back to byte here.
            var appliance = new Appliance(RowID, (ApplianceName)Name, Position, configuration)
            {
                LatestProximityTimestamp = latestProximityTimestamp,
                SoftwareVersionControlUnit = SoftwareVersion,
                ProductClass = (byte)ProductClass,
                ProductId = (byte)ProductId
            };

            // Guid.Empty is the value ForInstance writes for a missing id, so in that case the
            // appliance's InternalId is left as the constructor set it.
            if (InternalId != Guid.Empty)
            {
                appliance.InternalId = InternalId;
            }

            return appliance;
        }

        public Guid RowID { get; set; }
        public Guid InternalId { get; set; }
        public string Name { get; set; }
        public string LatestProximityTimestamp { get; set; }
        public int SendNotifications { get; set; }
        public int VibrateOnNotification { get; set; }
        public string SoftwareVersion { get; set; }
        public int ProductClass { get; set; }
        public int ProductId { get; set; }
        public int Position { get; set; }
    }
}
