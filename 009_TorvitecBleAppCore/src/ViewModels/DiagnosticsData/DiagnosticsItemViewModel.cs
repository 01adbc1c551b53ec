/*
 * Wraps a diagnostics data model for a list cell. It exposes the model's texts and representation
 * type, an icon name derived from that type, and whether only the main text is shown. Every
 * property reads the model on each access, and change notification is raised only once, in the
 * constructor.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.Models.DiagnosticModels;

namespace Torvitec.BleApp.Core.ViewModels.DiagnosticsData
{
    public class DiagnosticsItemViewModel : BaseItemViewModel
    {
        protected BaseDiagnosticsDataItemModel DiagnosticsItemData { get; }

        public string MainText
        {
            get
            {
                return DiagnosticsItemData.MainText;
             }
        }

        public string DescriptionText
        {
            get
            {
                return DiagnosticsItemData.DiscriptionText;
            }
        }

        public DiagnosticsDataRepresentationType DiagnosticsDataType
        {
            get
            {
                return DiagnosticsItemData.DiagnosticsDataRepresentationType;
            }
        }

        /// <summary>
        /// True when the description is null or empty; subclasses can override this rule.
        /// </summary>
        public virtual bool UseOnlyMainText
        {
            get
            {
                return string.IsNullOrEmpty(DescriptionText);
            }
        }

        public string IconName
        {
            get
            {
                // Maps each listed representation type to an icon resource name, so Maintenance,
                // for example, gives ic_maintenance. Any other value yields ic_error_black.
                switch (DiagnosticsDataType)
                {
                    case DiagnosticsDataRepresentationType.Error:

                        return "ic_error";
                    case DiagnosticsDataRepresentationType.Maintenance:

                        return "ic_maintenance";
                    case DiagnosticsDataRepresentationType.AllFine:

                        return "ic_ok";
                    case DiagnosticsDataRepresentationType.LearningTrip:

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

        public DiagnosticsItemViewModel(BaseDiagnosticsDataItemModel itemParameter) : base()
        {
            DiagnosticsItemData = itemParameter;
            // Raised after the model is set, so bindings read the values of the wrapped model.
            RaiseAllPropertiesChanged();
        }
    }
}
