/*
 * Result parameter for choosing a contact: it carries the ContactParameter to start from and
 * returns a ContactChoiseResult.
 */
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.Core;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BleApp.Core.Models.ViewModelResults
{
    public class ContactChoiseResultParameter : BaseViewModelResultParameter<ContactChoiseResult>
    {
        public ContactParameter ContactParameter { get; set; }


        public ContactChoiseResultParameter(ContactParameter contactParameter)
        {
            // The parameterless constructor below skips this check and leaves ContactParameter
            // null.
            Guard.NotNull(contactParameter, nameof(contactParameter));
            ContactParameter = contactParameter;
        }

        //critical - dont delete 
        public ContactChoiseResultParameter()
        {
        }
    }
}
