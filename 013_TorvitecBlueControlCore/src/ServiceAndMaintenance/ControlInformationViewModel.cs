/*
 * Row item for control information, with a title, a value and a last-maintenance label and value.
 * The constructor fills Title, Value and LastMaintenanceValue with fixed text, and the label is
 * read from localized strings.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Localization;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class ControlInformationViewModel : BaseItemViewModel
    {
        public ControlInformationViewModel()
        {
            Title = "Title";
            Value = "Value";
            LastMaintenanceValue = "13";
        }

        public string Title { get; }

        public string Value { get; }

        public bool LastMaintenance { get; }
        public string LastMaintenanceLabel => Strings.ServiceAndMaintenanceOverviewControlInformationLastMaintenance;
        public string LastMaintenanceValue { get; }
    }
}
