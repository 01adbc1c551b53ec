/*
 * Maps an appliance to a flat storage row and back. ForInstance copies identity, name, version,
 * product and engine data into primitive and string properties, and it flattens the SilentDrive2
 * user configuration into a gate type and a JSON diagnostics string. ToInstance reverses this by
 * rebuilding an Appliance and its user configuration. Missing values are encoded: a missing
 * InternalId becomes Guid.Empty, a missing timestamp becomes null, and a missing engine type
 * becomes 0.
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

    public class PersistableSilentDrive2Appliance : IStorageObject, IAppliancePersistable
    {
        public static PersistableSilentDrive2Appliance ForInstance(IAppliance appliance)
        {
            // Rejected before any field is read.
            if (appliance is UnknownAppliance)
            {
                throw new InvalidOperationException($"Can't persist an instance of {nameof(UnknownAppliance)}");
            }

            // InternalId null becomes Guid.Empty, which ToInstance treats as not set. EngineType
            // null becomes 0. The timestamp is written with the invariant culture, so it parses
            // back the same way whatever the device's locale.
            var telnoTraAppliance = new PersistableSilentDrive2Appliance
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

            // The as cast gives null for any other configuration type, which leaves GateType at 0
            // and DiagnosticsDataSet at null.
            PersistUserConfiguration(telnoTraAppliance, appliance.UserConfiguration as SilentDrive2ApplianceUserConfiguration);

            return telnoTraAppliance;
        }

        public IAppliance ToInstance()
        {
            DateTimeOffset? latestProximityTimestamp = null;
            if (LatestProximityTimestamp != null)
            {
                // Parse throws on text it cannot read, so a corrupt timestamp fails the whole
                // conversion.
                latestProximityTimestamp = DateTimeOffset.Parse(LatestProximityTimestamp, CultureInfo.InvariantCulture);
            }

            // Always non-null; see HydrateUserConfiguration.
            var userConfiguration = HydrateUserConfiguration(this);

            // ProductId and ProductClass are narrowed to byte. EngineType is narrowed to ushort
            // before the cast to Engine.
            var appliance = new Appliance(RowID, (ApplianceName)Name, Position, userConfiguration)
                                {
                                    LatestProximityTimestamp = latestProximityTimestamp,
                                    SoftwareVersionControlUnit = SoftwareVersionControlUnit,
                                    SoftwareVersionDisplay = SoftwareVersionDisplay,
                                    ProductId = (byte)ProductId,
                                    ProductClass = (byte)ProductClass,
                                    EngineType = (Engine)(ushort)EngineType
                                };

            // Guid.Empty stands for no InternalId at persist time, so InternalId is not assigned
            // in that case.
            if (InternalId != Guid.Empty)
            {
                appliance.InternalId = InternalId;
            }

            return appliance;
        }

        private static void PersistUserConfiguration(
            PersistableSilentDrive2Appliance persistable,
            SilentDrive2ApplianceUserConfiguration configuration)
        {
            if (configuration == null)
            {
                return;
            }

            // Both flags are written as 0 whenever a configuration exists; nothing in the
            // configuration feeds them.
            persistable.SendNotifications = 0;
            persistable.VibrateOnNotification = 0;
            persistable.GateType = (int)configuration.GateType;

            // Without a diagnostics model, the column stays null on a row just created by
            // ForInstance.
            if (configuration.DiagnosticsDataSetModel != null)
            {
                // HydrateUserConfiguration builds its settings with the same builder type, so
                // writing and reading use one JSON setup.
                var serializerSettings = new TelnoTraJsonSettingsBuilder().Build();
                persistable.DiagnosticsDataSet = configuration.DiagnosticsDataSetModel.SerializeJson(serializerSettings);
            }
        }

        /// <summary>
        /// Always returns a configuration, and only its diagnostics data set can be null. The gate
        /// type is resolved from the stored integer in every branch.
        /// </summary>
        private static SilentDrive2ApplianceUserConfiguration HydrateUserConfiguration(
            PersistableSilentDrive2Appliance persistable)
        {
            if (persistable.DiagnosticsDataSet != null)
            {
                try
                {
                    var jsonSettings = new TelnoTraJsonSettingsBuilder().Build();
                    var dataSet = persistable.DiagnosticsDataSet.DeserializeJson<DiagnosticsDataSetModel>(jsonSettings);
                    var gateType = OperatorGateType.ResovleGateType(persistable.GateType);
                    return new SilentDrive2ApplianceUserConfiguration(dataSet, gateType);
                }
                catch (Exception)
                {
                    // Any deserialization error is swallowed: the stored JSON is dropped and only
                    // the gate type is restored.
                    var gateType = OperatorGateType.ResovleGateType(persistable.GateType);
                    return new SilentDrive2ApplianceUserConfiguration(null, gateType);
                }
            }
            else
            {
                var gateType = OperatorGateType.ResovleGateType(persistable.GateType);
                return new SilentDrive2ApplianceUserConfiguration(null, gateType);
            }
        }

        /// <summary>
        /// Holds the appliance's DeviceId, which ToInstance passes back as the appliance id.
        /// </summary>
        public Guid RowID { get; set; }

        public Guid InternalId { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Invariant-culture text of a DateTimeOffset, or null when the appliance had none.
        /// </summary>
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

        public int EngineType { get; set; }
    }
}
