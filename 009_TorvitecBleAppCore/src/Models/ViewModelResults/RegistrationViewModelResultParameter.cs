/*
 * Result parameter for registration that returns a bool and adds nothing to its base.
 */
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BleApp.Core.Models.ViewModelResults
{
    public class RegistrationViewModelResultParameter : BaseViewModelResultParameter<bool>
    {
    }
}
