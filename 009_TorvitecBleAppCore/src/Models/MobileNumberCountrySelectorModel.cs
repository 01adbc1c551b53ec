using System;
using System.Text.Json.Serialization;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// MobileNumberCountrySelectorModel provides properties for converting PNG to byte array.
    /// </summary>
    public struct MobileNumberCountrySelectorModel : IDisposable
    {
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        public byte[] Flag { get; set; }

        public void Dispose()
        {
            // For a struct, this clears Flag only on the instance it is called on, not on copies.
            Flag = null;
        }
    }
}
