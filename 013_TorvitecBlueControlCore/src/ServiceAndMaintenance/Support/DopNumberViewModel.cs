/*
 * Wraps a DoP number string for display. A null string is rejected and the value cannot be changed
 * afterwards.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support
{
    public class DopNumberViewModel : BaseItemViewModel
    {
        public DopNumberViewModel(string dopNumber)
        {
            Guard.NotNull(dopNumber, nameof(dopNumber));
            DopNumber = dopNumber;
        }

        public string DopNumber { get; }
    }
}
