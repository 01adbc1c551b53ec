using System;

namespace SAL.BlueConnect.API.Devices.Info.DeviceData
{
    /// <summary>
    /// Repräsentiert ein Device ohne Daten.
    /// </summary>
    public class EmptyDeviceData : DeviceData
    {
        /// <summary>
        /// All input is not used so it stays empty
        /// Create a new Object of EmptyDeviceData
        /// Because the Data is null and the type is Unknown
        /// it stays empty.
        /// </summary>
        /// <param name="data">has no impact</param>
        /// <param name="type">has no impact</param>
        internal EmptyDeviceData(byte[] data, DataType type) : base(data, type)
        {
        }

        /// <summary>
        /// Empty data always prints as an empty string, which keeps concatenated output free of
        /// extra text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Intentionally does nothing; the constructor stores the array without parsing it.
        /// </summary>
        internal override void ParseData(byte[] data)
        {
        }
    }
}
