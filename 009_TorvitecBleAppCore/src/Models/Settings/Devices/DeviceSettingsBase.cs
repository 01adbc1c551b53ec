/*
 * Provides the shared machinery for device settings objects. It converts between enum properties
 * and the byte-keyed dictionary of short sets used for storage, builds selectable option lists for
 * the UI, and keeps a queue of single changes waiting to be persisted. Subclasses implement Read
 * and Write for both shapes, and call EnqueueSettingForPersistence from ReadValue after applying a
 * user's choice. A caller then drains the queue with DequeuePersistableSetting while
 * HasPendingSettings is true, getting one change per call in the order the changes were made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.IO;
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.BleApp.Core.Localization;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;

namespace Torvitec.BleApp.Core.Models.Settings.Devices
{
    public abstract class DeviceSettingsBase : IDeviceSettings,
        IReader<SortedDictionary<byte, SortedSet<short>>>,
        IWriter<SortedDictionary<byte, SortedSet<short>>>,
        IWriter<SelectableValueCollection>
    {
        /// <summary>
        /// Assigned only through the property setter, so after construction it always holds at
        /// least one category.
        /// </summary>
        private IReadOnlyCollection<ChannelCategory> _availableChannelCategories;

        /// <summary>
        /// First in, first out: a value changed twice yields two entries for the same identifier,
        /// dequeued separately.
        /// </summary>
        private readonly Queue<KeyValuePair<byte, SortedSet<short>>> _pendingSettings =
            new Queue<KeyValuePair<byte, SortedSet<short>>>();

        public LabelBuilder Label { get; protected set; }

        public bool SendNotifications { get; set; }

        public bool VibrateOnNotification { get; set; }

        public IReadOnlyCollection<ChannelCategory> AvailableChannelCategories
        {
            get { return _availableChannelCategories; }
            private set
            {
                // Both constructors pass through this check, so a subclass that supplies no
                // categories fails at construction.
                if (value.IsNullOrEmpty())
                {
                    throw new InvalidImplementationException(
                        "The AvailableChannelCategories has to return a list with at least a single ChannelCategory item");
                }

                _availableChannelCategories = value;
            }
        }

        public bool HasPendingSettings => _pendingSettings.Any();

        protected DeviceSettingsBase(IEnumerable<ChannelCategory> availableChannelCategories)
        {
            Guard.NotNull(availableChannelCategories, nameof(availableChannelCategories));
            // Copies the sequence into a new list before wrapping it, so later changes to the
            // caller's source do not reach this collection.
            AvailableChannelCategories =
                new System.Collections.ObjectModel.ReadOnlyCollection<ChannelCategory>(availableChannelCategories
                    .ToList());
        }

        protected DeviceSettingsBase(IReadOnlyCollection<ChannelCategory> availableChannelCategories)
        {
            AvailableChannelCategories = availableChannelCategories;
        }

        /// <summary>
        /// Wraps the oldest pending change in a new one-entry dictionary, for example identifier
        /// 0x05 with set {2}; returns null once the queue is empty.
        /// </summary>
        public SortedDictionary<byte, SortedSet<short>> DequeuePersistableSetting()
        {
            if (HasPendingSettings)
            {
                var dict = new SortedDictionary<byte, SortedSet<short>>();
                var keyvalue = _pendingSettings.Dequeue();
                dict.Add(keyvalue.Key, keyvalue.Value);
                return dict;
            }

            return null;
        }

        protected void SelectableValues(Type enumType, SelectableValueCollection output, object currentValue)
        {
            Guard.NotNull(enumType, nameof(enumType));
            var allEnumValues = Enum.GetValues(enumType);
            SelectableValues(enumType, allEnumValues, output, currentValue);
        }

        protected void SelectableValues(Type enumType, IEnumerable possibleValues,
            SelectableValueCollection output,
            object currentValue)
        {
            Guard.NotNull(enumType, nameof(enumType));

            // Requires the subclass to have set Label; items are appended, so the collection is
            // not cleared first.
            output.Title = Label.For(enumType);
            foreach (var enumValue in possibleValues)
            {
                var label = Label.For(enumValue);
                // currentValue must be non-null and of the same type as the listed values, since
                // boxed enums of different types never compare equal.
                var isSelected = currentValue.Equals(enumValue);
                output.Add(new SelectableValue(enumValue, label, isSelected));
            }
        }

        protected object EnumValueFromSet(Type enumType, SortedSet<short> values)
        {
            Guard.NotNull(enumType, nameof(enumType));
            Guard.That(enumType.IsEnum, "The type T is no enumerated type");
            // The set is sorted ascending, so the smallest defined value wins: with {3, 7} where
            // only 7 is defined, the result is 7.
            foreach (var val in values)
            {
                if (Enum.IsDefined(enumType, val))
                {
                    return Enum.ToObject(enumType, val);
                }
            }

            // Reached when the set is empty or holds no defined value; falls back to the first
            // value Enum.GetValues reports instead of failing.
            return ((IList)Enum.GetValues(enumType))[0];
        }


        protected SortedSet<short> SetFromEnumValue<T>(T value) where T : struct, IConvertible
        {
            return new SortedSet<short> { ShortFromEnumValue(value) };
        }

        protected short ShortFromEnumValue<T>(T value) where T : struct, IConvertible
        {
            Guard.That(typeof(T).IsEnum, "The type T is no enumerated type");
            // Convert.ChangeType throws OverflowException for an enum value outside the range of
            // short.
            return (short)Convert.ChangeType(value, typeof(short));
        }

        protected void EnqueueSettingForPersistence<T>(byte valueIdentifier, T value) where T : struct, IConvertible
        {
            var set = SetFromEnumValue(value);
            var keyvalue = new KeyValuePair<byte, SortedSet<short>>(valueIdentifier, set);
            _pendingSettings.Enqueue(keyvalue);
        }

        public abstract void Read(SortedDictionary<byte, SortedSet<short>> input);

        public abstract void ReadValue(byte identifier, SelectableValue value);

        public abstract void Write(SortedDictionary<byte, SortedSet<short>> output);

        public abstract void Write(SelectableValueCollection output);

        public abstract BackingStorageKind BackingStorageKindForValue(byte identifier);
    }
}
