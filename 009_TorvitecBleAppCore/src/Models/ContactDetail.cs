using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// A contact of the address book with its numbers and e-mail addresses.
    /// </summary>
    public class ContactDetail
    {
        public ContactDetail(Contact contact)
        {
            Name = contact?.DisplayName;
            Numbers = contact?.Phones?.Select(p => p.PhoneNumber).ToList() ?? new List<string>();
            Emails = contact?.Emails?.Select(e => e.EmailAddress).ToList() ?? new List<string>();
        }

        public string Name { get; }

        public IReadOnlyList<string> Numbers { get; }

        public IReadOnlyList<string> Emails { get; }

        /// <summary>
        /// The address book gives no photos here.
        /// </summary>
        public string PhotoUri => null;

        public byte[] ThumbnailImageData => null;

        public byte[] ImageData => null;
    }
}
