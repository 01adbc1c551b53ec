/*
 * A mutable list of property bytes, with four predefined bundles exposed as shared static
 * instances.
 */
using System.Collections.Generic;

using Torvitec.BleApp.Core.Models.Settings.Devices;

namespace Torvitec.BleApp.Core.Models.Settings
{
    public class PropertyBundle : List<byte>
    {
        public PropertyBundle(IEnumerable<byte> properties) : base(properties)
        { 
        }

        /// <summary>
        /// Each bundle is a single shared List, so adding to or removing from one changes it for
        /// every user.
        /// </summary>
        static public PropertyBundle WELTARIO { get; } = new PropertyBundle(new byte[]{5});
        static public PropertyBundle ResidentialDevice { get; } = new PropertyBundle(new byte[]{101});
        static public PropertyBundle WeltarioChannelOne { get; } = new PropertyBundle(new byte[]{2, 1});
        static public PropertyBundle WeltarioChannelTwo { get; } = new PropertyBundle(new byte[]{4, 3});
    }
}
