/*
 * A channel of an appliance, identified by its own id and its device id, with an editable name,
 * action, category, priority, enabled flags and a Changed marker.
 */
using Torvitec.App.Core.Models.DiagnosticModels;
using SAL.BlueConnect.API.Devices;
using System;

namespace Torvitec.App.Core.Interfaces
{
    public interface IChannel
    {
        Guid Id { get; }
        Guid DeviceId { get; }
        IChannelName Name { get; set; }
        bool IsEnabled { get; set; }
        DeviceAction Action { get; set; }
        bool IsAutomaticCommandEnabled { get; set; }
        ChannelCategory Category { get; set; }
        int Priority { get; set; }
        bool Changed { get; set; }
        /// <summary>
        /// Read-only unsigned forms of the action and the priority.
        /// </summary>
        uint ReadableChannelAction { get; }
        uint ReadablePriority { get; }
    }
}
