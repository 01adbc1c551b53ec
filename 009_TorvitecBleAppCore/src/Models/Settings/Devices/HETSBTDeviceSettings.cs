/*
 * Holds the settings of a device with two relays and an antenna choice, each mapped to a fixed
 * byte identifier. Read loads them from the stored dictionary, taking the first defined enum value
 * of each set, and Write stores all five back as single-element sets. For the UI,
 * Write(SelectableValueCollection) fills the option list for the identifier the collection
 * carries, and ReadValue applies the user's pick and queues that one change for persistence
 * through the base class. The two RelaySettings instances are created once in the constructor;
 * after that, only their properties change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.Core;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models.Settings.Devices.HETSBT;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.BleApp.Core.Models.Settings.Devices
{
    public class HETSBTDeviceSettings : DeviceSettingsBase
    {
        public Antenna SelectedAntenna { get; set; }

        public RelaySettings Relay1 { get; }

        public RelaySettings Relay2 { get; }

        public HETSBTDeviceSettings() : base(ChannelCategories.All())
        {
            // Label must be set here, because the base SelectableValues builds the title and every
            // option label from it.
            Label = new LabelBuilder(Strings.LanguageBinder, "devicesetting_hetsbt_setting");
            // Both relays keep the RelaySettings defaults until Read or ReadValue changes them.
            Relay1 = new RelaySettings(DeviceAction.CHANNEL_1);
            Relay2 = new RelaySettings(DeviceAction.CHANNEL_2);
        }

        public override void Read(SortedDictionary<byte, SortedSet<short>> input)
        {
            Guard.NotNull(input, nameof(input));

            // Only properties whose identifier appears in input are overwritten; identifiers
            // without a case are skipped silently.
            foreach (var valueIdentifier in input.Keys)
            {
                var values = input[valueIdentifier];
                switch (valueIdentifier)
                {
                    case ValueIdentifier.Relay1Function:
                        // With an empty set or no defined value, this falls back to the enum's
                        // first value rather than failing.
                        Relay1.Function = (RelayFunction)EnumValueFromSet(typeof(RelayFunction), values);
                        break;
                    case ValueIdentifier.Relay1HoldingTime:
                        Relay1.HoldingTime = (RelayHoldingTime)EnumValueFromSet(typeof(RelayHoldingTime), values);
                        break;
                    case ValueIdentifier.Relay2Function:
                        Relay2.Function = (RelayFunction)EnumValueFromSet(typeof(RelayFunction), values);
                        break;
                    case ValueIdentifier.Relay2HoldingTime:
                        Relay2.HoldingTime = (RelayHoldingTime)EnumValueFromSet(typeof(RelayHoldingTime), values);
                        break;
                    case ValueIdentifier.Antenna:
                        SelectedAntenna = (Antenna)EnumValueFromSet(typeof(Antenna), values);
                        break;
                }
            }
        }

        public override void Write(SortedDictionary<byte, SortedSet<short>> output)
        {
            Guard.NotNull(output, nameof(output));

            // Indexer assignment overwrites these five keys and leaves any other entries in output
            // untouched.
            output[ValueIdentifier.Relay1Function] = SetFromEnumValue(Relay1.Function);
            output[ValueIdentifier.Relay1HoldingTime] = SetFromEnumValue(Relay1.HoldingTime);
            output[ValueIdentifier.Relay2Function] = SetFromEnumValue(Relay2.Function);
            output[ValueIdentifier.Relay2HoldingTime] = SetFromEnumValue(Relay2.HoldingTime);
            output[ValueIdentifier.Antenna] = SetFromEnumValue(SelectedAntenna);
        }

        public override void ReadValue(byte identifier, SelectableValue value)
        {
            Guard.NotNull(value, nameof(value));
            switch (identifier)
            {
                case ValueIdentifier.Relay1Function:
                    // The property is updated before queuing, so the queued entry carries the
                    // newly selected value.
                    Relay1.Function = (RelayFunction)value.Value;
                    EnqueueSettingForPersistence(ValueIdentifier.Relay1Function, Relay1.Function);
                    break;
                case ValueIdentifier.Relay1HoldingTime:
                    Relay1.HoldingTime = (RelayHoldingTime)value.Value;
                    EnqueueSettingForPersistence(ValueIdentifier.Relay1HoldingTime, Relay1.HoldingTime);
                    break;
                case ValueIdentifier.Relay2Function:
                    Relay2.Function = (RelayFunction)value.Value;
                    EnqueueSettingForPersistence(ValueIdentifier.Relay2Function, Relay2.Function);
                    break;
                case ValueIdentifier.Relay2HoldingTime:
                    Relay2.HoldingTime = (RelayHoldingTime)value.Value;
                    EnqueueSettingForPersistence(ValueIdentifier.Relay2HoldingTime, Relay2.HoldingTime);
                    break;
                case ValueIdentifier.Antenna:
                    SelectedAntenna = (Antenna)value.Value;
                    EnqueueSettingForPersistence(ValueIdentifier.Antenna, SelectedAntenna);
                    break;
                default:
                    // Unlike Read, which ignores unknown identifiers, this path treats one as an
                    // error.
                    throw new InvalidEnumArgumentException("The given identifier is unknown");
            }
        }

        public override void Write(SelectableValueCollection output)
        {
            Guard.NotNull(output, nameof(output));
            // Dispatches on the identifier stored in the collection itself, so the caller must set
            // output.Identifier before calling.
            switch (output.Identifier)
            {
                case ValueIdentifier.Relay1Function:
                    SelectableValues(typeof(RelayFunction), output, Relay1.Function);
                    break;
                case ValueIdentifier.Relay1HoldingTime:
                    SelectableValues(typeof(RelayHoldingTime), output, Relay1.HoldingTime);
                    break;
                case ValueIdentifier.Relay2Function:
                    SelectableValues(typeof(RelayFunction), output, Relay2.Function);
                    break;
                case ValueIdentifier.Relay2HoldingTime:
                    SelectableValues(typeof(RelayHoldingTime), output, Relay2.HoldingTime);
                    break;
                case ValueIdentifier.Antenna:
                    SelectableValues(typeof(Antenna), output, SelectedAntenna);
                    break;
                default:
                    throw new InvalidEnumArgumentException("The given Identifier is unknown");
            }
        }

        /// <summary>
        /// Offers only the categories given to the constructor rather than every ChannelCategory
        /// value, and marks currentValue as selected.
        /// </summary>
        public void WriteChannelCategory(SelectableValueCollection output, ChannelCategory currentValue)
        {
            SelectableValues(typeof(ChannelCategory), AvailableChannelCategories, output, currentValue);
        }

        /// <summary>
        /// The two channel-category identifiers map to Model; everything else, including unknown
        /// identifiers, maps to Device.
        /// </summary>
        public override BackingStorageKind BackingStorageKindForValue(byte identifier)
        {
            switch (identifier)
            {
                case ValueIdentifier.ChannelCategory1:
                case ValueIdentifier.ChannelCategory2:
                    return BackingStorageKind.Model;
                default:
                    return BackingStorageKind.Device;
            }
        }
    }
}
