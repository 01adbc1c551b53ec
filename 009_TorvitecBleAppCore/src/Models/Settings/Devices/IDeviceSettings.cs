/*
 * Describes a device's settings, which can be read and written as byte-keyed maps of short values
 * or written as selectable value collections, along with notification flags, channel categories
 * and pending settings exposed through HasPendingSettings and DequeuePersistableSetting.
 */
namespace Torvitec.BleApp.Core.Models.Settings.Devices
{
    using Torvitec.App.Core.IO;
    using Torvitec.App.Core.Models.DiagnosticModels;
    using Torvitec.BleApp.Core.Localization;
    using Torvitec.BleApp.Core.Models.Settings.ValueSelection;

    using System.Collections.Generic;

    /// <summary>
    /// SortedDictionary keeps the identifiers ordered, and SortedSet drops duplicate values under
    /// each identifier.
    /// </summary>
    public interface IDeviceSettings : IReader<SortedDictionary<byte, SortedSet<short>>>,
        IWriter<SortedDictionary<byte, SortedSet<short>>>,
        IWriter<SelectableValueCollection>
    {
        LabelBuilder Label { get; }

        bool SendNotifications { get; set; }

        bool VibrateOnNotification { get; set; }

        IReadOnlyCollection<ChannelCategory> AvailableChannelCategories { get; }

        void ReadValue(byte identifier, SelectableValue value);

        BackingStorageKind BackingStorageKindForValue(byte identifier);

        bool HasPendingSettings { get; }

        SortedDictionary<byte, SortedSet<short>> DequeuePersistableSetting();
    }
}
