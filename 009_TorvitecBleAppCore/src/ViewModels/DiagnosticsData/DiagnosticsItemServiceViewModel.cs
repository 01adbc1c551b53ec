/*
 * Diagnostics item for a service indicator; it shows only the main text whenever service is
 * necessary. The constructor accepts only the service indicator model, and the ServiceNecessary
 * cast relies on that.
 */
using Torvitec.App.Core.DiagnosticModels;

namespace Torvitec.BleApp.Core.ViewModels.DiagnosticsData
{
    public class DiagnosticsItemServiceViewModel : DiagnosticsItemViewModel
    {
        public bool ServiceNecessary
        {
            get
            {
                return (DiagnosticsItemData as DiagnosticsDataServiceIndicatorModel).ServiceNecessary;
            }
        }

        public override bool UseOnlyMainText
        {
            get
            {
                return ServiceNecessary;
            }
        }

        public DiagnosticsItemServiceViewModel(DiagnosticsDataServiceIndicatorModel itemParameter) : base(itemParameter)
        {
        }
    }
}
