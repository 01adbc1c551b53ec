using System;
using System.Collections.Generic;
using System.Linq;

namespace PAL.StorageInterface.Interfaces
{
    /// <summary>
    /// Name and column layout (column name to .NET type) of one storage table.
    /// </summary>
    public class StorageTable
    {
        public string Name { get; private set; }

        internal IDictionary<string, Type> Fields { get; private set; }

        public StorageTable(string name, IDictionary<string, Type> fields)
        {
            Name = name;
            Fields = fields ?? new Dictionary<string, Type>();
        }

        public string[] GetKeys()
        {
            return Fields.Keys.ToArray();
        }

        public bool HasKey(string key)
        {
            return key != null && Fields.ContainsKey(key);
        }
    }
}
