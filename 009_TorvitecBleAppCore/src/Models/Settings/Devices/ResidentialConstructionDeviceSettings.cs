/*
 * Holds the settings of a device that exposes only an antenna choice under identifier 0x65, while
 * keeping the full dictionary it was read from. Read parses the antenna entry and ignores all
 * other entries. Write and ReadValue touch only the antenna, and every value is reported as stored
 * on the device.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models.Settings.Devices.ResidentialConstruction;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Core.Models.Settings.Devices
{
    public class ResidentialConstructionDeviceSettings : DeviceSettingsBase
    {
        public Antenna SelectedAntenna { get; set; }

        public SortedDictionary<byte, SortedSet<short>> RawSettings { get; set; }

        public ResidentialConstructionDeviceSettings() : base(ChannelCategories.All())
        {
            Label = new LabelBuilder(Strings.LanguageBinder, "devicesetting_supramatic4_setting");
        }

        /// <summary>
        /// Uses the given categories instead of ChannelCategories.All(); unlike the parameterless
        /// constructor, it assigns no Label.
        /// </summary>
        public ResidentialConstructionDeviceSettings(IEnumerable<ChannelCategory> availableChannelCategories) : base(
            availableChannelCategories)
        {
        }

        public override void Read(SortedDictionary<byte, SortedSet<short>> input)
        {
            Guard.NotNull(input, nameof(input));

            // Keeps a reference to the caller's dictionary rather than a copy, so later changes to
            // input also show up in RawSettings.
            RawSettings = input;
            foreach (var valueIdentifier in input.Keys)
            {
                var values = input[valueIdentifier];
                switch (valueIdentifier)
                {
                    case ValueIdentifier.Antenna:
                        // Picks the smallest defined Antenna value in the set, or the enum's first
                        // value if none is defined.
                        SelectedAntenna = (Antenna)EnumValueFromSet(typeof(Antenna), values);
                        break;
                    default:
                        //We don't know that identifier. Probably it is part of a custom setting not known by us.
                        //Simple ignore it.
                        break;
                }
            }
        }

        public override void Write(SortedDictionary<byte, SortedSet<short>> output)
        {
            // Any other keys already in output stay as they are.
            Guard.NotNull(output, nameof(output));
            //only save the value of the ValueIdentifier.Antenna to the output.
            output[ValueIdentifier.Antenna] = SetFromEnumValue(SelectedAntenna);
        }

        public override void ReadValue(byte identifier, SelectableValue value)
        {
            Guard.NotNull(value, nameof(value));
            // Any identifier other than 0x65 throws, so the antenna is the only setting that can
            // be changed through this path.
            if (identifier == ValueIdentifier.Antenna)
            {
                SelectedAntenna = (Antenna)value.Value;
                EnqueueSettingForPersistence(ValueIdentifier.Antenna, SelectedAntenna);
                return;
            }

            throw new InvalidEnumArgumentException("The given identifier is unknown");
        }

        public override void Write(SelectableValueCollection output)
        {
            Guard.NotNull(output, nameof(output));
            // As in ReadValue, only the antenna identifier is accepted; any other identifier
            // throws.
            if (output.Identifier == ValueIdentifier.Antenna)
            {
                SelectableValues(typeof(Antenna), output, SelectedAntenna);
                return;
            }

            throw new InvalidEnumArgumentException("The given Identifier is unknown");
        }

        /// <summary>
        /// Every identifier, known or not, is reported as device-backed.
        /// </summary>
        public override BackingStorageKind BackingStorageKindForValue(byte identifier)
        {
            return BackingStorageKind.Device;
        }
    }
}
