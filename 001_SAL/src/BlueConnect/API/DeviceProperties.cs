using System.Collections.Generic;

namespace SAL.BlueConnect.API
{
    /// <summary>
    /// Device menu settings: menu number to the set of values it holds, both in ascending order.
    /// </summary>
    public class DeviceProperties : SortedDictionary<byte, SortedSet<short>>
    {
    }
}
