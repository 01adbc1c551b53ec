/*
 * Reads contacts from the device address book through the MAUI Contacts API and wraps each in a
 * ContactDetail. It handles either the single contact the user picks in the system chooser or the
 * whole book as a list.
 */
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Torvitec.BleApp.Core.Services
{
    public class AddressBookService : IAddressBookService
    {
        public AddressBookService()
        {
        }

        public async Task<ContactDetail> ChooseContactWithSystemContactChooser()
        {
            // Opens the platform contact chooser; any exception it throws reaches the caller
            // unwrapped.
            var contact = await Contacts.Default.PickContactAsync().ConfigureAwait(false);
            return new ContactDetail(contact);
        }

        public virtual async Task<IList<ContactDetail>> GetListOfContactsFromAddressBook()
        {
            IList<ContactDetail> contactDetailList = null;

            try
            {
                var contacts = new List<Microsoft.Maui.ApplicationModel.Communication.Contact>(await Contacts.Default.GetAllAsync().ConfigureAwait(false));
                contactDetailList = new List<ContactDetail>();

                foreach (var contact in contacts)
                {
                    contactDetailList.Add(new ContactDetail(contact));
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or wrapping becomes a ContactsLoadingFailedException
                // with the original as inner exception, so a normal return always carries a list;
                // an empty book gives an empty list.
                throw new ContactsLoadingFailedException("An error occurred while retrieving the contacts.", ex);
            }

            return contactDetailList;
        }
    }
}
