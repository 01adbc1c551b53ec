using System;

namespace PAL.StorageInterface.Interfaces
{
    /// <summary>
    /// One row of a <see cref="StorageTable"/>. The typed getters read through Get; GetType gives
    /// the column's type as the table declares it (null for an unknown column).
    /// </summary>
    public abstract class StorageRecord
    {
        public StorageTable Table { get; private set; }

        protected StorageRecord(StorageTable table)
        {
            Table = table;
        }

        public abstract T Get<T>(string key);

        public abstract StorageRecord Set<T>(string key, T value);

        public Type GetType(string key)
        {
            return Table.Fields.TryGetValue(key, out var type) ? type : null;
        }

        public string GetString(string key) => Get<string>(key);
        public string[] GetStringArray(string key) => Get<string[]>(key);
        public int GetInt(string key) => Get<int>(key);
        public int[] GetIntArray(string key) => Get<int[]>(key);
        public uint GetUInt(string key) => Get<uint>(key);
        public uint[] GetUIntArray(string key) => Get<uint[]>(key);
        public byte GetByte(string key) => Get<byte>(key);
        public byte[] GetByteArray(string key) => Get<byte[]>(key);
        public double GetDouble(string key) => Get<double>(key);
        public double[] GetDoubleArray(string key) => Get<double[]>(key);
        public float GetFloat(string key) => Get<float>(key);
        public float[] GetFloatArray(string key) => Get<float[]>(key);
        public DateTime GetDateTime(string key) => Get<DateTime>(key);
    }
}
