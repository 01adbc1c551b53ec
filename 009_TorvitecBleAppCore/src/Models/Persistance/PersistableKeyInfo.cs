namespace Torvitec.BleApp.Core.Models.Persistance
{
    using System;

    using SAL.DynamicStorage;

    /// <summary>
    /// Storage record of the name given to a key of an appliance.
    /// </summary>
    public class PersistableKeyInfo : IStorageObject
    {
        public static PersistableKeyInfo ForInstance(IKeyInfo keyInfo)
        {
            return new PersistableKeyInfo
            {
                RowID = keyInfo.Id,
                KeyId = keyInfo.KeyId,
                ApplianceId = keyInfo.ApplianceId,
                Name = keyInfo.Name.ToString()
            };
        }

        public IKeyInfo ToInstance() => new KeyInfo(RowID, KeyId, ApplianceId, new KeyName(Name));

        public Guid RowID { get; set; }
        public Guid KeyId { get; set; }
        public Guid ApplianceId { get; set; }
        public string Name { get; set; }
    }
}
