/*
 * Provides fixed settings instances, one per DynamicStorageType; because the constructor is
 * internal, code outside the assembly can only choose one of these static fields.
 */
using System;

using SAL.DynamicStorage;

namespace SAL.DynamicStorage
{
    public class DynamicStorageSettings
    {
        internal DynamicStorageType Type { get; private set; }

        internal DynamicStorageSettings(DynamicStorageType type)
        {
            Type = type;
        }

        public static DynamicStorageSettings Database = new DynamicStorageSettings(DynamicStorageType.Database);

        public static DynamicStorageSettings Cached = new DynamicStorageSettings(DynamicStorageType.Cached);

        /// <summary>
        /// Binary and File can still be chosen but are marked Obsolete, so any use of them is
        /// flagged when building.
        /// </summary>
        [Obsolete]
        public static DynamicStorageSettings Binary = new DynamicStorageSettings(DynamicStorageType.Binary);

        [Obsolete]
        public static DynamicStorageSettings File = new DynamicStorageSettings(DynamicStorageType.File);
    }
}
