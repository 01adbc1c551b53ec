/*
 * Reads contacts from the device address book, either as a full list or as a single contact picked
 * through the system contact chooser.
 */
using System.Collections.Generic;
using System.Threading.Tasks;


using Torvitec.BleApp.Core.Models;


namespace Torvitec.BleApp.Core.Services
{
    public interface IAddressBookService
    {
        Task<IList<ContactDetail>> GetListOfContactsFromAddressBook();
        Task<ContactDetail> ChooseContactWithSystemContactChooser();
    }
}
