/*
 * Maps an appliance to a flat record of strings, integers and Guids that the storage layer can
 * hold, and rebuilds an Appliance from such a record. ForInstance copies the appliance's
 * properties and, through PersistUserConfiguration, stores the diagnostics data set as JSON.
 * ToInstance reverses both steps, with HydrateUserConfiguration turning that JSON back into a user
 * configuration. Both directions use the invariant culture for the timestamp and the same JSON
 * settings builder, so a record written by one side is read back by the other whatever the device
 * culture.
 */
using System.Globalization;
using Torvitec.App.Core.Extensions.Json;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.BleApp.Core.Configurations;
using static SAL.BlueConnect.API.Devices.EngineType;
using SAL.DynamicStorage;

namespace Torvitec.BleApp.Core.Models.Persistance
{
    public class PersistableRollmatic2Appliance : IStorageObject, IAppliancePersistable
    {
        /// <summary>
        /// Throws InvalidOperationException for an UnknownAppliance. A null InternalId is stored as
        /// Guid.Empty and a null EngineType as 0, while an absent timestamp stays null.
        /// </summary>
        public static PersistableRollmatic2Appliance ForInstance(IAppliance appliance)
        {
            if(appliance is UnknownAppliance)
            {
                throw new InvalidOperationException("Can't persist an instance of UnknownAppliance");
            }

            var persistableAppliance = new PersistableRollmatic2Appliance
            {
                RowID = appliance.DeviceId,
                InternalId = appliance.InternalId ?? Guid.Empty,
                Name = appliance.Name.ToString(),
                LatestProximityTimestamp = appliance.LatestProximityTimestamp?.ToString(CultureInfo.InvariantCulture),
                SoftwareVersionControlUnit = appliance.SoftwareVersionControlUnit,
                SoftwareVersionDisplay = appliance.SoftwareVersionDisplay,
                ProductClass = appliance.ProductClass,
                ProductId = appliance.ProductId,
                Position = appliance.Position,
                EngineType = (int)(appliance.EngineType ?? 0)
            };

            // The cast gives null for any other configuration type. PersistUserConfiguration then
            // leaves DiagnosticsDataSet null, and ToInstance later restores an empty
            // configuration.
            PersistUserConfiguration(persistableAppliance, appliance.UserConfiguration as RollMatic2ApplianceUserConfiguration);

            return persistableAppliance;
        }

        private static void PersistUserConfiguration(PersistableRollmatic2Appliance persistable, RollMatic2ApplianceUserConfiguration configuration)
        {
            if(configuration == null)
            {
                return;
            }

            persistable.SendNotifications = 0;
            persistable.VibrateOnNotification = 0;

            // Without a diagnostics model nothing is serialized, so DiagnosticsDataSet stays null.
            if(configuration.DiagnosticsDataSetModel != null)
            {
                var settingsBuilder = new TelnoTraJsonSettingsBuilder();
                persistable.DiagnosticsDataSet = configuration.DiagnosticsDataSetModel.SerializeJson(settingsBuilder.Build());
            }
        }

        public IAppliance ToInstance()
        {

            DateTimeOffset? latestProximityTimestamp = null;
            if (LatestProximityTimestamp != null)
            {
                // Parsed with the invariant culture to match how ForInstance wrote the value.
                latestProximityTimestamp = DateTimeOffset.Parse(LatestProximityTimestamp, CultureInfo.InvariantCulture);
            }

            RollMatic2ApplianceUserConfiguration userConfiguration = HydrateUserConfiguration(this);

            // ProductClass and ProductId are narrowed to byte. EngineType passes through ushort
            // and int before it becomes an Engine.
            var appliance = new Appliance(RowID, (ApplianceName)Name, Position, userConfiguration)
            {
                LatestProximityTimestamp = latestProximityTimestamp,
                SoftwareVersionControlUnit = SoftwareVersionControlUnit,
                SoftwareVersionDisplay = SoftwareVersionDisplay,
                ProductClass = (byte)ProductClass,
                ProductId = (byte)ProductId,
                EngineType = (Engine)(int)(ushort)EngineType
            };

            // Guid.Empty marks an id that was null when stored (see ForInstance), so InternalId is
            // only assigned when a real id was saved.
            if(InternalId != Guid.Empty)
            {
                appliance.InternalId = InternalId;
            }

            return appliance;
        }

        private static RollMatic2ApplianceUserConfiguration HydrateUserConfiguration(PersistableRollmatic2Appliance persistable)
        {
            if (persistable.DiagnosticsDataSet != null)
            {
                try
                {
                    var settingsBuilder = new TelnoTraJsonSettingsBuilder();
                    var dataSet = persistable.DiagnosticsDataSet.DeserializeJson<DiagnosticsDataSetModel>(settingsBuilder.Build());
                    return new RollMatic2ApplianceUserConfiguration(dataSet);
                } 
                catch 
                {
                    return new RollMatic2ApplianceUserConfiguration();
                }
            }
            else
            {
                return new RollMatic2ApplianceUserConfiguration();
            }
        }

        public Guid RowID { get; set; }
        public Guid InternalId { get; set; }
        public string Name { get; set; }
        public string LatestProximityTimestamp { get; set; }
        public int SendNotifications { get; set; }
        public int VibrateOnNotification { get; set; }
        public string DiagnosticsDataSet { get; set; }
        public string SoftwareVersionControlUnit { get; set; }
        public string SoftwareVersionDisplay { get; set; }
        public int ProductClass { get; set; }
        public int ProductId { get; set; }
        public int Position { get; set; }
        public int EngineType { get; set; }
    }
}
