/*
 * Loads the menu concepts shipped as JSON resources and fills one with an operator's values.
 * GetMenuConceptForSoftwareVersion picks a deserialized concept by product and version, and
 * GetDeviceSettingsForSoftwareVersion copies each menu group's reported value into the matching
 * menu. DeviceSettings can turn its defaults back into DeviceProperties or write itself as JSON.
 * Each lookup rereads and deserializes every resource, so the returned settings are a new object
 * that the caller may change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using SAL.BlueConnect.API;
using Torvitec.App.Core.Reflection;
using Torvitec.BlueControl.Core.DeviceApi.Data;

namespace Torvitec.App.Core.Menuconcept
{
    /// <summary>
    /// Finds the menu concept of an operator: the embedded "*.menuconcept.json" resources of this
    /// library, matched by product class and id, of which the one for the newest firmware version
    /// up to the operator's own is taken.
    /// </summary>
    public class DeviceSettingsManager
    {
        public const string ResourceExtension = ".menuconcept.json";

        /// <summary>
        /// Web defaults give camelCase names, case-insensitive matching and numbers read from
        /// strings. The same options serve reading and writing, so the JSON written keeps the shape
        /// that is read.
        /// </summary>
        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        public DeviceSettings GetMenuConceptForSoftwareVersion(string softwareVersion, byte productClass, byte productId)
        {
            // Versions are compared as ControlVersion values, not as text. A concept for exactly
            // this firmware wins; otherwise the highest one below it is taken, and concepts only
            // for newer firmware are never used.
            var version = new ControlVersion(softwareVersion);
            var concept = ReadConcepts()
                .Where(c => c.ProductClass == productClass && c.ProductId == productId && new ControlVersion(c.SoftwareVersion) <= version)
                .OrderByDescending(c => new ControlVersion(c.SoftwareVersion))
                .FirstOrDefault();

            // With no match the lookup throws instead of returning null.
            return concept ?? throw new KeyNotFoundException($"No menu concept for product {productClass}/{productId} in version {softwareVersion}");
        }

        /// <summary>
        /// The menu concept with the values the operator reported set as its current values.
        /// </summary>
        public DeviceSettings GetDeviceSettingsForSoftwareVersion(DeviceProperties properties, string softwareVersion, byte productClass, byte productId, string serialNumber)
        {
            var settings = GetMenuConceptForSoftwareVersion(softwareVersion, productClass, productId);
            // Only this new copy gets the serial number; the resources stay unchanged.
            settings.SerialNumber = serialNumber;
            foreach (var menu in settings.Menus)
            {
                // A menu whose group is missing or has an empty set keeps the configured number it
                // was deserialized with, which is 0 when the JSON has none.
                if (properties.TryGetValue(menu.MenuGroup, out var values) && values.Count > 0)
                {
                    // Only the first value of the group's set is used. With the SortedSet<short>
                    // values built here and in DiagnosticsDataSetModel, that is the smallest
                    // value.
                    menu.SetConfiguredPropertyParameter(values.First());
                }
            }

            return settings;
        }

        private static IEnumerable<DeviceSettings> ReadConcepts()
        {
            // Runs lazily over each resource in Project.Assembly with the menu-concept extension.
            // The StreamReader disposes each resource stream once it has been read.
            foreach (var resource in EmbeddedResource.Finder.InAssembly(Project.Assembly).WithFileExtension(ResourceExtension).All)
            {
                using var reader = new StreamReader(resource.OpenStream());
                yield return JsonSerializer.Deserialize<DeviceSettings>(reader.ReadToEnd(), JsonOptions);
            }
        }
    }

    /// <summary>
    /// The menus of one operator kind and firmware version, each with its default and, when read
    /// from an operator, its current value.
    /// </summary>
    public class DeviceSettings
    {
        public byte ProductClass { get; set; }
        public byte ProductId { get; set; }
        public string SoftwareVersion { get; set; }
        public string SerialNumber { get; set; }
        public List<DeviceSettingsProperty> Menus { get; set; } = new List<DeviceSettingsProperty>();

        public DeviceSettingsProperty MenuForMenuNumber(byte menuNumber)
        {
            // When two menus share a number, the first in the list is returned; when none has it,
            // the lookup throws.
            return Menus.FirstOrDefault(m => m.MenuNumber == menuNumber)
                   ?? throw new KeyNotFoundException($"The menu concept has no menu {menuNumber}");
        }

        public DeviceProperties AsDevicePropertiesWithDefaultValues()
        {
            var properties = new DeviceProperties();
            foreach (var menu in Menus)
            {
                // Each group gets a one-element set holding its default. If several menus share a
                // group, the later menu's default replaces the earlier one's.
                properties[menu.MenuGroup] = new SortedSet<short> { menu.DefaultValue };
            }

            return properties;
        }

        /// <summary>
        /// Writes the whole object, including SerialNumber and each menu's configured number, with
        /// the shared web options.
        /// </summary>
        public string CurrentDeviceSettingsAsJsonString() => JsonSerializer.Serialize(this, DeviceSettingsManager.JsonOptions);
    }

    public class DeviceSettingsProperty
    {
        public byte MenuNumber { get; set; }
        public byte MenuGroup { get; set; }
        public string Text { get; set; }
        public short DefaultValue { get; set; }
        public List<DeviceSettingsPropertyParameter> Parameters { get; set; } = new List<DeviceSettingsPropertyParameter>();
        /// <summary>
        /// Holds the value reported for the menu's group, set by
        /// GetDeviceSettingsForSoftwareVersion.
        /// </summary>
        public int ConfiguredPropertyParameterNumber { get; set; }

        public void SetConfiguredPropertyParameter(int value)
        {
            ConfiguredPropertyParameterNumber = value;
        }
    }

    public class DeviceSettingsPropertyParameter
    {
        public int Value { get; set; }
        public string Text { get; set; }
    }
}
