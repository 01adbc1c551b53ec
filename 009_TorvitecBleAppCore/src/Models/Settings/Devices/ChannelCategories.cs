namespace Torvitec.BleApp.Core.Models.Settings.Devices
{
    using Torvitec.App.Core.Models.DiagnosticModels;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The channel categories.
    /// </summary>
    public static class ChannelCategories
    {
        /// <summary>
        /// Returns all channel categories.
        /// </summary>
        public static IList<ChannelCategory> All() =>
            typeof(ChannelCategory).GetEnumValues().OfType<ChannelCategory>().ToList();
    }
}
