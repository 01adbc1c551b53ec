using Torvitec.App.Core.Interfaces;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    /// <summary>
    /// Parameter structure for passing navigation arguments
    /// </summary>
    public class ContactParameter
    {
        public ContactDetail Contact { get; }

        /// <summary>
        /// Parameter structure for passing navigation arguments
        /// </summary>
        /// <param name="contact"><see cref="ContactDetail"/> for view model navigation</param>
        public ContactParameter(ContactDetail contact)
        {
            // Contact is never null after construction; its contents are not checked.
            Guard.NotNull(contact, nameof(contact));
            Contact = contact;
        }
    }
}
