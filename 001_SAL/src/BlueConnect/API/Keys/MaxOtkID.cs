/*
 * Plain IStorageObject record that holds a MaxOtkId value together with its DeviceId, RootId and
 * RowID.
 */
using SAL.DynamicStorage;
using System;

namespace SAL.BlueConnect.API.Keys
{
    internal class MaxOtkID : IStorageObject
    {
        public string DeviceId { get; set; }
        public int RootId { get; set; }
        public int MaxOtkId { get; set; }
        public Guid RowID { get; set; }
    }
}
