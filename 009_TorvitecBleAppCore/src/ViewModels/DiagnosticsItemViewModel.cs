/*
 * Wraps one diagnostics data item for a list cell. Its text and representation type are read
 * through to the model, and the type is mapped to an icon resource name.
 */
using Torvitec.App.Core.Models.DiagnosticModels;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class DiagnosticsItemViewModel : BaseItemViewModel
    {
        private readonly BaseDiagnosticsDataItemModel diagnosticsItemData;

        public string MainText => diagnosticsItemData.MainText;

        public string DescriptionText => diagnosticsItemData.DiscriptionText;

        public DiagnosticsDataRepresentationType DiagnosticsDataType => diagnosticsItemData.DiagnosticsDataRepresentationType;

        /// <summary>
        /// True when the description is null or empty, so a cell can show the main text alone.
        /// </summary>
        public bool UseOnlyMainText => string.IsNullOrEmpty(DescriptionText);

        public string IconName
        {
            get
            {
                // Each listed representation type has its own icon, and any other value falls back
                // to ic_error_black. Example: Ventilation gives ic_ventilation.
                switch (DiagnosticsDataType)
                {
                    case DiagnosticsDataRepresentationType.Error:
                        return "ic_error";
                    case DiagnosticsDataRepresentationType.Maintenance:
                        return "ic_maintenance";
                    case DiagnosticsDataRepresentationType.OK:
                        return "ic_ok";
                    case DiagnosticsDataRepresentationType.Learningtrip:
                        return "ic_learningtrip";
                    case DiagnosticsDataRepresentationType.RideUp:
                        return "ic_ride_up";
                    case DiagnosticsDataRepresentationType.RideDown:
                        return "ic_ride_down";
                    case DiagnosticsDataRepresentationType.Ventilation:
                        return "ic_ventilation";
                    default:
                        return "ic_error_black";

                }
            }
        }

        /// <summary>
        /// The model is stored without a check, and every property reads it, so a null item throws
        /// on the first property access. RaiseAllPropertiesChanged then announces all the
        /// read-through values.
        /// </summary>
        public DiagnosticsItemViewModel(BaseDiagnosticsDataItemModel itemParameter)
        {
            diagnosticsItemData = itemParameter;
            this.RaiseAllPropertiesChanged();
        }
    }
}
