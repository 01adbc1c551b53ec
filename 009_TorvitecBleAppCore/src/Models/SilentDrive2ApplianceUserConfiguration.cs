/*
 * Appliance user configuration for the SILENTDRIVE_2 product. It adds a GateType, which the
 * parameterless constructor sets to Sectional and the other constructor takes as given. The
 * default appliance name comes from the localized Strings resource.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Torvitec.App.Core.Models.DiagnosticModels;

namespace Torvitec.BleApp.Core.Models
{
	public class SilentDrive2ApplianceUserConfiguration : ApplianceUserConfiguration
	{
        public GateType GateType { get; set; }

        /// <summary>
        /// A new SilentDrive2GateTypes is built on each access, and JsonIgnore keeps the list out
        /// of serialized output.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyCollection<GateType> GrantedGateTypes => new SilentDrive2GateTypes().GrantedGateTypes;

        // critical - dont delete!
        public SilentDrive2ApplianceUserConfiguration() : base(null)
        {
            GateType = GateType.Sectional;
        }

        public static string GetNameForAppliance()
        {
            return Strings.TeachingDefaultSilentdrive2Name;
        }

        public override SAL.BlueConnect.API.Devices.Info.Product GetAccordingProductType()
		{
			return SAL.BlueConnect.API.Devices.Info.Product.SILENTDRIVE_2;
		}

		public SilentDrive2ApplianceUserConfiguration(DiagnosticsDataSetModel diagnosticsData, GateType gateTyp) : base(diagnosticsData)
		{
			// The value is stored without checking it against GrantedGateTypes.
			GateType = gateTyp;
		}
	}
}
