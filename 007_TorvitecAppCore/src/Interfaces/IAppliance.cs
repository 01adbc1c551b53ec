/*
 * Describes an appliance: a fixed device id, an editable name and channels, software versions,
 * product codes, a list position and an optional engine type, with equality against other
 * appliances required through IEquatable.
 */
using System;
using System.Collections.Generic;
using SAL.BlueConnect.API.Devices;
using static SAL.BlueConnect.API.Devices.EngineType;
using SAL.BlueConnect.API.Devices.Info;

namespace Torvitec.App.Core.Interfaces
{
    public interface IAppliance : IEquatable<IAppliance>
    {
        Guid DeviceId { get; }
        Guid? InternalId { get; set; }
        IApplianceName Name { get; set; }
        IList<IChannel> Channels { get; set; }
        /// <summary>
        /// Nullable, so null means no proximity time is recorded.
        /// </summary>
        DateTimeOffset? LatestProximityTimestamp { get; set; }
        IApplianceUserConfiguration UserConfiguration { get; }
        string SoftwareVersionControlUnit { get; set; }
        string SoftwareVersionDisplay { get; set; }
        byte ProductClass { get; set; }
        byte ProductId { get; set; }
        int Position { get; set; }
        /// <summary>
        /// Nullable, so an appliance without a known engine type holds null.
        /// </summary>
        Engine? EngineType { get; set; }
    }
}
