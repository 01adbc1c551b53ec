/*
 * Converts an appliance to a storage row of primitives and strings and back, with the SupraMatic4
 * user configuration stored as a gate type integer plus a JSON diagnostics string. The two
 * directions mirror each other: ForInstance encodes absent values (Guid.Empty for no InternalId,
 * null for no timestamp, 0 for no engine type), and ToInstance decodes them when it builds the
 * Appliance.
 */
namespace Torvitec.BleApp.Core.Models.Persistance
{
    using System;
    using System.Globalization;

    using Torvitec.App.Core.Extensions.Json;
    using Torvitec.App.Core.Interfaces;
    using Torvitec.App.Core.Models.DiagnosticModels;
    using Torvitec.BleApp.Core.Configurations;

    using static SAL.BlueConnect.API.Devices.EngineType;
    using SAL.DynamicStorage;

    public class PersistableSupraMatic4Appliance : IStorageObject, IAppliancePersistable
    {
        public static PersistableSupraMatic4Appliance ForInstance(IAppliance appliance)
        {
            // Unknown appliances are refused outright instead of being written with partial data.
            if (appliance is UnknownAppliance)
            {
                throw new InvalidOperationException($"Can't persist an instance of {nameof(UnknownAppliance)}");
            }

            // Example: an appliance with InternalId null and EngineType null is stored with
            // InternalId Guid.Empty and EngineType 0. The timestamp text uses the invariant
            // culture so that reading it back is locale-independent.
            var telnoTraAppliance = new PersistableSupraMatic4Appliance
            {
                RowID = appliance.DeviceId,
                InternalId = appliance.InternalId ?? Guid.Empty,
                Name = appliance.Name.ToString(),
                LatestProximityTimestamp = appliance.LatestProximityTimestamp?.ToString(CultureInfo.InvariantCulture),
                SoftwareVersionDisplay = appliance.SoftwareVersionDisplay,
                SoftwareVersionControlUnit = appliance.SoftwareVersionControlUnit,
                ProductId = appliance.ProductId,
                ProductClass = appliance.ProductClass,
                Position = appliance.Position,
                EngineType = (int)(appliance.EngineType ?? 0)
            };

            // Any configuration that is not a SupraMatic4ApplianceUserConfiguration arrives as
            // null, and the configuration columns then keep their defaults.
            PersistUserConfiguration(telnoTraAppliance, appliance.UserConfiguration as SupraMatic4ApplianceUserConfiguration);

            return telnoTraAppliance;
        }

        public IAppliance ToInstance()
        {
            DateTimeOffset? latestProximityTimestamp = null;
            if (LatestProximityTimestamp != null)
            {
                // A malformed timestamp string makes Parse throw, and the conversion is aborted.
                latestProximityTimestamp = DateTimeOffset.Parse(LatestProximityTimestamp, CultureInfo.InvariantCulture);
            }

            var userConfiguration = HydrateUserConfiguration(this);

            // ProductId and ProductClass are narrowed to byte, and EngineType is narrowed through
            // ushort to Engine.
            var appliance = new Appliance(RowID, (ApplianceName)Name, Position, userConfiguration)
            {
                LatestProximityTimestamp = latestProximityTimestamp,
                SoftwareVersionControlUnit = SoftwareVersionControlUnit,
                SoftwareVersionDisplay = SoftwareVersionDisplay,
                ProductId = (byte)ProductId,
                ProductClass = (byte)ProductClass,
                EngineType = (Engine)(ushort)EngineType
            };

            // An empty Guid means nothing was stored, so InternalId is left unassigned.
            if (InternalId != Guid.Empty)
            {
                appliance.InternalId = InternalId;
            }

            return appliance;
        }

        private static void PersistUserConfiguration(PersistableSupraMatic4Appliance persistable, SupraMatic4ApplianceUserConfiguration configuration)
        {
            if (configuration == null)
            {
                return;
            }

            // Written as 0 whenever a configuration is present.
            persistable.SendNotifications = 0;
            persistable.VibrateOnNotification = 0;
            persistable.GateType = (int)configuration.GateType;

            // With no model, DiagnosticsDataSet stays as it is, which is null on a freshly created
            // row.
            if (configuration.DiagnosticsDataSetModel != null)
            {
                var serializerSettings = new TelnoTraJsonSettingsBuilder().Build();
                persistable.DiagnosticsDataSet = configuration.DiagnosticsDataSetModel.SerializeJson(serializerSettings);
            }
        }

        /// <summary>
        /// Never returns null. The diagnostics data set is restored only when JSON is present and
        /// deserializes; otherwise it is null, and the gate type comes from the stored integer in
        /// every branch.
        /// </summary>
        private static SupraMatic4ApplianceUserConfiguration HydrateUserConfiguration(PersistableSupraMatic4Appliance persistable)
        {
            if (persistable.DiagnosticsDataSet != null)
            {
                try
                {
                    var jsonSettings = new TelnoTraJsonSettingsBuilder().Build();
                    var dataSet = persistable.DiagnosticsDataSet.DeserializeJson<DiagnosticsDataSetModel>(jsonSettings);
                    var gateType = OperatorGateType.ResovleGateType(persistable.GateType);
                    return new SupraMatic4ApplianceUserConfiguration(dataSet, gateType);
                }
                catch
                {
                    // Deserialization failures of any kind are swallowed, keeping only the gate
                    // type.
                    var gateType = OperatorGateType.ResovleGateType(persistable.GateType);
                    return new SupraMatic4ApplianceUserConfiguration(null, gateType);
                }
            }
            else
            {
                var gateType = OperatorGateType.ResovleGateType(persistable.GateType);
                return new SupraMatic4ApplianceUserConfiguration(null, gateType);
            }
        }

        /// <summary>
        /// Stores the appliance's DeviceId.
        /// </summary>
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
        public int GateType { get; set; }
        /// <summary>
        /// Stored as int, and narrowed to ushort when read back.
        /// </summary>
        public int EngineType { get; set; }
    }
}
