/*
 * Supplies the granted channel lists of the residential and industrial mock devices.
 */
using System.Collections.Generic;
using SAL.BlueConnect.API.Devices;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Mocking.DeviceRoots
{
    /// <summary>
    /// The channel sets of the operator families; each call gives a new list.
    /// </summary>
    internal static class MockChannels
    {
        /// <summary>
        /// Each call builds a fresh list, so a caller that edits the list it gets cannot change
        /// what other devices report.
        /// </summary>
        public static List<DeviceAction> Residential() => new List<DeviceAction>
        {
            DeviceAction.CHANNEL_1,
            DeviceAction.CHANNEL_2,
            DeviceAction.CHANNEL_3,
            DeviceAction.CHANNEL_4,
            DeviceAction.CHANNEL_5,
            DeviceAction.CHANNEL_6,
        };

        /// <summary>
        /// Channels 1 to 5, one fewer than the residential set.
        /// </summary>
        public static List<DeviceAction> Industrial() => new List<DeviceAction>
        {
            DeviceAction.CHANNEL_1,
            DeviceAction.CHANNEL_2,
            DeviceAction.CHANNEL_3,
            DeviceAction.CHANNEL_4,
            DeviceAction.CHANNEL_5,
        };
    }
}
