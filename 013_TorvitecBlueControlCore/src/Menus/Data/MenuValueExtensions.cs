/*
 * Converts one device property entry into a MenuValue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.Core.Collections;

namespace Torvitec.BlueControl.Core.Menus.Data
{
    public static class MenuValueExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static MenuValue FromDeviceProperty(byte menuIndex, SortedSet<short> value)
        {
            // A SortedSet yields its smallest value first, so only that value is kept; an empty
            // set makes First throw.
            return new MenuValue((MenuIndex)menuIndex, value.First());
        }
    }
}
