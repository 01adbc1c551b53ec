using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Menuconcept;

namespace Torvitec.BleApp.Core.Extensions
{
    /// <summary>
    /// The menus of an appliance's menu concept (see <see cref="DeviceSettingsManager"/>) for its
    /// product and control unit version, and their texts: "devicesetting_{class}_{id}_menu_{number}",
    /// its "_description" and, for a value, "_{value}" (class and id as two hex digits, e.g. 02_21).
    /// </summary>
    public static class ApplianceMenuExtensions
    {
        private static readonly DeviceSettingsManager SettingsManager = new DeviceSettingsManager();

        public static DeviceSettingsProperty GetMenuForMenuNumber(this IAppliance appliance, byte menuNumber)
        {
            return SettingsManager.GetMenuConceptForSoftwareVersion(appliance.SoftwareVersionControlUnit, appliance.ProductClass, appliance.ProductId)
                                  .MenuForMenuNumber(menuNumber);
        }

        public static byte GetMenuGroupForMenuNumber(this IAppliance appliance, byte menuNumber) => appliance.GetMenuForMenuNumber(menuNumber).MenuGroup;

        public static string GetMenuLabel(this IAppliance appliance, byte menuNumber) => Strings.LanguageBinder.GetText(MenuTextKey(appliance, menuNumber));

        public static string GetMenuDescriptionLabel(this IAppliance appliance, byte menuNumber) => Strings.LanguageBinder.GetText(MenuTextKey(appliance, menuNumber) + "_description");

        public static string GetParameterValueLabel(this IAppliance appliance, byte menuNumber, short value) => Strings.LanguageBinder.GetText($"{MenuTextKey(appliance, menuNumber)}_{value}");

        private static string MenuTextKey(IAppliance appliance, byte menuNumber) => $"devicesetting_{appliance.ProductClass:x2}_{appliance.ProductId:x2}_menu_{menuNumber}";
    }
}
