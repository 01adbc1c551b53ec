/*
 * Converts a channel of an appliance to and from its storage row. ForInstance flattens the channel
 * together with its appliance's device id, storing flags as 1 or 0 and enums as ints, and
 * ToInstance rebuilds a Channel from those columns.
 */
namespace Torvitec.BleApp.Core.Models.Persistance
{
    using System;

    using Torvitec.App.Core.Interfaces;
    using Torvitec.App.Core.Models.DiagnosticModels;

    using SAL.BlueConnect.API.Devices;
    using SAL.DynamicStorage;

    /// <summary>
    /// Storage record of a channel of an appliance; the action is stored as an int (the storage's
    /// integer column), its bits those of the unsigned action.
    /// </summary>
    public class PersistableChannel : IStorageObject
    {
        /// <summary>
        /// unchecked keeps all 32 bits: an action of 0x80000001 (2147483649) is stored as
        /// -2147483647, and the (uint) cast in ToInstance turns it back into 2147483649.
        /// </summary>
        public static PersistableChannel ForInstance(IAppliance appliance, IChannel channel)
        {
            return new PersistableChannel
            {
                RowID = channel.Id,
                DeviceId = appliance.DeviceId.ToString(),
                Name = channel.Name?.ToString(),
                IsEnabled = channel.IsEnabled ? 1 : 0,
                Action = unchecked((int)channel.ReadableChannelAction),
                IsAutomaticCommandEnabled = channel.IsAutomaticCommandEnabled ? 1 : 0,
                Category = (int)channel.Category,
                Priority = channel.Priority
            };
        }

        public IChannel ToInstance()
        {
            // Guid.Parse throws when DeviceId is not a GUID string; an empty or whitespace name
            // comes back as no name, and any nonzero flag column reads as true.
            return new Channel(RowID, Guid.Parse(DeviceId), (DeviceAction)(uint)Action)
            {
                Name = string.IsNullOrWhiteSpace(Name) ? null : new ChannelName(Name),
                IsEnabled = IsEnabled != 0,
                IsAutomaticCommandEnabled = IsAutomaticCommandEnabled != 0,
                Category = (ChannelCategory)Category,
                Priority = Priority
            };
        }

        public Guid RowID { get; set; }
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public int IsEnabled { get; set; }
        public int Action { get; set; }
        public int IsAutomaticCommandEnabled { get; set; }
        public int Category { get; set; }
        public int Priority { get; set; }
    }
}
