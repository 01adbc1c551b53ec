namespace Torvitec.BleApp.Core.Models.ViewModelResults
{
    /// <summary>
    /// Parameter structure for recieving selected contact details
    /// </summary>
    public class ContactChoiseResult
    {
        /// <summary>
        /// The selected value from the contact, kept apart from ChosenContact; neither is checked
        /// for null.
        /// </summary>
        public string ChosenData { get; }
        public ContactDetail ChosenContact { get; }

        /// <summary>
        /// Parameter structure for recieving selected contact details
        /// </summary>
        /// <param name="chosenContact"><see cref="ContactDetail"/> with selected email address</param>
        public ContactChoiseResult(ContactDetail chosenContact, string chosenData)
        {
            ChosenContact = chosenContact;
            ChosenData = chosenData;
        }
    }
}
