/*
 * Converts between menu values and the device property map, which is keyed by byte index and holds
 * a set of shorts per key. ToDeviceProperties and FromDeviceProperties are the two directions, and
 * FilterToDeviceProperties narrows a snapshot to chosen indexes before converting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.Core;
using SAL.BlueConnect.API;

namespace Torvitec.BlueControl.Core.Menus.Data
{
    public static class MenuValuesSnapshotExtensions
    {
        public static DeviceProperties ToDeviceProperties(this IEnumerable<MenuValue> snapshot)
        {
            Guard.NotNull(snapshot, nameof(snapshot));

            var deviceConfig = new DeviceProperties();
            foreach (var menuValue in snapshot)
            {
                ((SortedDictionary<byte, SortedSet<short>>) deviceConfig)[(byte) menuValue.Index] = new SortedSet<short> {menuValue.Value};
            }
            return deviceConfig;
        }

        public static DeviceProperties FilterToDeviceProperties(this IMenuValuesSnapshot snapshot,
            IEnumerable<MenuIndex> filterMenuIndexes)
        {
            Guard.NotNull(snapshot, nameof(snapshot));
            filterMenuIndexes = Guard.ItemsNotNull(filterMenuIndexes, nameof(filterMenuIndexes));

            // A HashSet gives constant-time lookups for each snapshot entry checked.
            var indexes = new HashSet<MenuIndex>(filterMenuIndexes);
            return snapshot.Where(value => indexes.Contains(value.Index)).ToDeviceProperties();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IMenuValuesSnapshot FromDeviceProperties(this IReadOnlyDictionary<byte, SortedSet<short>> properties)
        {
            // Reading back keeps only the smallest short of each set.
            return new MenuValuesSnapshot(
                properties.Select(pair => MenuValueExtensions.FromDeviceProperty(pair.Key, pair.Value))
            );
        }
    }
}
