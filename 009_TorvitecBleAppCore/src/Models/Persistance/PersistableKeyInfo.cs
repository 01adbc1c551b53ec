namespace Torvitec.BleApp.Core.Models.Persistance
{
    using System;

    using SAL.DynamicStorage;

    /// <summary>
    /// Storage record of the name given to a key of an appliance; the ids are stored as their
    /// strings.
    /// </summary>
    public class PersistableKeyInfo : IStorageObject
    {
        public static PersistableKeyInfo ForInstance(IKeyInfo keyInfo)
        {
            return new PersistableKeyInfo
            {
                RowID = keyInfo.Id,
                KeyId = keyInfo.KeyId.ToString(),
                ApplianceId = keyInfo.ApplianceId.ToString(),
                Name = keyInfo.Name.ToString()
            };
        }

        public IKeyInfo ToInstance() => new KeyInfo(RowID, Guid.Parse(KeyId), Guid.Parse(ApplianceId), new KeyName(Name));

        public Guid RowID { get; set; }
        public string KeyId { get; set; }
        public string ApplianceId { get; set; }
        public string Name { get; set; }
    }
}
