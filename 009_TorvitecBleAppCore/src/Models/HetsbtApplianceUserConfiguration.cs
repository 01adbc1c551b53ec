/*
 * Appliance user configuration for the WELTARIO BLE product, supplying its fixed name and product
 * type and passing null to the base constructor.
 */
using SAL.BlueConnect.API.Devices.Info;

namespace Torvitec.BleApp.Core.Models
{
    public class HetsbtApplianceUserConfiguration : ApplianceUserConfiguration
    {
        public HetsbtApplianceUserConfiguration() : base(null) { }

        public static string GetNameForAppliance()
        {
            return "BLE/WELTARIO";
        }

        public override Product GetAccordingProductType()
        {
            return Product.WELTARIO_BLE;
        }
    }
}
