using System;
using System.Security.Cryptography;
using System.Text;
using Torvitec.Core;

namespace Torvitec.App.Core.BlueConnect.Api
{
    /// <summary>
    /// The id under which this phone identifies itself to devices, derived from a stable string
    /// such as the phone's device id: the same string always gives the same id.
    /// </summary>
    public static class SmartphoneUniqueId
    {
        public static uint ForString(string value)
        {
            Guard.NotNull(value, nameof(value));
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(value));
            return BitConverter.ToUInt32(hash, 0);
        }
    }
}
