/*
 * Appliance user configuration for the SUPRAMATIC_4 product with a GateType that defaults to
 * Sectional. GetNameForAppliance picks a default display name from the localized Strings according
 * to OemConfiguration.CustomerAppId, and GrantedGateTypes comes from SupraMatic4GateTypes but is
 * never serialized.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.BleApp.Core.Configurations;

namespace Torvitec.BleApp.Core.Models
{
	public class SupraMatic4ApplianceUserConfiguration : ApplianceUserConfiguration
	{
		// critical - dont delete!
		public SupraMatic4ApplianceUserConfiguration() : base(null)
		{
			GateType = GateType.Sectional;
		}

        public GateType GateType { get; set; }

		/// <summary>
		/// A new SupraMatic4GateTypes is built on each access, and JsonIgnore keeps the list out of
		/// serialized output.
		/// </summary>
		[JsonIgnore]
		public IReadOnlyCollection<GateType> GrantedGateTypes => new SupraMatic4GateTypes().GrantedGateTypes;

		public static string GetNameForAppliance()
		{
			// The ids are checked in order, and any customer app id not listed falls through to
			// the SupraMatic default name.
			if (OemConfiguration.CustomerAppId == CustomAppId.Midazo) return Strings.TeachingDefaultGaramaticName;
			if (OemConfiguration.CustomerAppId == CustomAppId.Cynetec) return Strings.TeachingDefaultCynetecName;
			if (OemConfiguration.CustomerAppId == CustomAppId.Cymero) return Strings.TeachingDefaultProcomName;
			return Strings.TeachingDefaultSupramaticName;
		}

		public override SAL.BlueConnect.API.Devices.Info.Product GetAccordingProductType()
		{
			return SAL.BlueConnect.API.Devices.Info.Product.SUPRAMATIC_4;
		}

		public SupraMatic4ApplianceUserConfiguration(DiagnosticsDataSetModel diagnosticsData, GateType gateTyp) : base(diagnosticsData)
		{
			// The gate type is stored without checking it against GrantedGateTypes.
			GateType = gateTyp;
		}
	}
}
