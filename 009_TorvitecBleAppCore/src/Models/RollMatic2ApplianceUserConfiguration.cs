/*
 * Appliance user configuration tied to the ROLLMATIC_2 product type, with a fixed default
 * appliance name.
 */
using Torvitec.App.Core.Models.DiagnosticModels;

namespace Torvitec.BleApp.Core.Models
{
	public class RollMatic2ApplianceUserConfiguration : ApplianceUserConfiguration
	{
		// critical - dont delete!
		public RollMatic2ApplianceUserConfiguration() : base(null)
		{
		}

		/// <summary>
		/// Returns a literal rather than a localized string from Strings.
		/// </summary>
		public static string GetNameForAppliance()
		{
			return "RollMatic2";
		}

		public override SAL.BlueConnect.API.Devices.Info.Product GetAccordingProductType()
		{
			return SAL.BlueConnect.API.Devices.Info.Product.ROLLMATIC_2;
		}

		public RollMatic2ApplianceUserConfiguration(DiagnosticsDataSetModel diagnosticsData) : base(diagnosticsData)
		{
		}
	}
}
