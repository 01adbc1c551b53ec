using System;

namespace Torvitec.App.Core.BlueConnect.Api.Devices.Exceptions
{
    /// <summary>
    /// The device refused to take the value of one menu; Index and Value name it.
    /// </summary>
    public class SetPropertyFailedException : Exception
    {
        public SetPropertyFailedException(byte index, short value, Exception innerException)
            : base($"Setting menu {index} to {value} failed", innerException)
        {
            Index = index;
            Value = value;
        }

        public byte Index { get; }

        public short Value { get; }
    }
}
