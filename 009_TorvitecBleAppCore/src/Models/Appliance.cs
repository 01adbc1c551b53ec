using System;
using System.Collections.Generic;
using static SAL.BlueConnect.API.Devices.EngineType;
using Torvitec.App.Core.Interfaces;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// A known appliance: a taught or imported device with its name, channels and user settings.
    /// Two appliances are equal when their device ids are.
    /// </summary>
    public class Appliance : IAppliance
    {
        public Appliance(Guid deviceId, IApplianceName name, int position, IApplianceUserConfiguration userConfiguration)
        {
            DeviceId = deviceId;
            Name = name;
            Position = position;
            UserConfiguration = userConfiguration;
        }

        public Guid DeviceId { get; }

        public Guid? InternalId { get; set; }

        public IApplianceName Name { get; set; }

        public IList<IChannel> Channels { get; set; } = new List<IChannel>();

        public DateTimeOffset? LatestProximityTimestamp { get; set; }

        public IApplianceUserConfiguration UserConfiguration { get; }

        public string SoftwareVersionControlUnit { get; set; }

        public string SoftwareVersionDisplay { get; set; }

        public byte ProductClass { get; set; }

        public byte ProductId { get; set; }

        public int Position { get; set; }

        public Engine? EngineType { get; set; }

        public bool Equals(IAppliance other) => other != null && DeviceId == other.DeviceId;

        public override bool Equals(object obj) => obj is IAppliance other && Equals(other);

        public override int GetHashCode() => DeviceId.GetHashCode();

        public override string ToString() => $"Appliance {Name} ({DeviceId})";

        /// <summary>
        /// Orders appliances by their list position, then by name.
        /// </summary>
        public class ApplianceComparer : IComparer<IAppliance>
        {
            public int Compare(IAppliance x, IAppliance y)
            {
                var byPosition = (x?.Position ?? int.MaxValue).CompareTo(y?.Position ?? int.MaxValue);
                return byPosition != 0
                    ? byPosition
                    : string.Compare(x?.Name?.ToString(), y?.Name?.ToString(), StringComparison.CurrentCulture);
            }
        }
    }

    /// <summary>
    /// A channel of an appliance: one device action with its name and settings.
    /// </summary>
    public class Channel : IChannel
    {
        public Channel(Guid id, Guid deviceId, SAL.BlueConnect.API.Devices.DeviceAction action)
        {
            Id = id;
            DeviceId = deviceId;
            Action = action;
        }

        public Guid Id { get; }

        public Guid DeviceId { get; }

        public IChannelName Name { get; set; }

        public bool IsEnabled { get; set; } = true;

        public SAL.BlueConnect.API.Devices.DeviceAction Action { get; set; }

        public bool IsAutomaticCommandEnabled { get; set; }

        public Torvitec.App.Core.Models.DiagnosticModels.ChannelCategory Category { get; set; }

        private int _priority;

        /// <summary>
        /// A new priority marks the channel changed, so that persisting the appliance stores it.
        /// </summary>
        public int Priority
        {
            get => _priority;
            set
            {
                _priority = value;
                Changed = true;
            }
        }

        public bool Changed { get; set; }

        public uint ReadableChannelAction => (uint)Action;

        public uint ReadablePriority => (uint)Priority;
    }
}
