/*
 * Extends the key collection with a name lookup for each key and an InfoKeySummary variant of the
 * key summary.
 */
using SAL.BlueConnect.API.Keys;
using Torvitec.BleApp.Core.Models;

namespace Torvitec.BleApp.Core.Models
{
    public interface IKeyInfoCollection : IKeyCollection
    {
        string GetName(AuthenticationKey key);

        KeySummary InfoKeySummary(AuthenticationKey key);
    }
}
