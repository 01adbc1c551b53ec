/*
 * Plain IStorageObject record that holds a MaxUserId value together with its DeviceId, RootId and
 * RowID.
 */
using SAL.DynamicStorage;
using System;

namespace SAL.BlueConnect.API.Keys
{
    internal class MaxUserID : IStorageObject
    {
        public string DeviceId { get; set; }
        public int RootId { get; set; }
        public int MaxUserId { get; set; }
        public Guid RowID { get; set; }
    }
}
