using System.Text.Json.Serialization;
using Torvitec.App.Core.DiagnosticModels;

namespace Torvitec.App.Core.Models.DiagnosticModels
{
    /// <summary>
    /// Base of all diagnostic data items; the texts and the representation are what the list
    /// shows of an item. The derived types are named so that the stored lists (the appliance's
    /// record, the backup) are read back as the items they were.
    /// </summary>
    [JsonDerivedType(typeof(DiagnosticsServiceErrorDataItemModel), nameof(DiagnosticsServiceErrorDataItemModel))]
    [JsonDerivedType(typeof(DiagnosticsServiceDataItemModel), nameof(DiagnosticsServiceDataItemModel))]
    [JsonDerivedType(typeof(DiagnosticsLearningTripItemModel), nameof(DiagnosticsLearningTripItemModel))]
    [JsonDerivedType(typeof(DiagnosticsDataServiceIndicatorModel), nameof(DiagnosticsDataServiceIndicatorModel))]
    public abstract class BaseDiagnosticsDataItemModel
    {
        protected DiagnosticsDataType _diagnosticsDataType;

        public BaseDiagnosticsDataItemModel(DiagnosticsDataType diagnosticsDataType) =>
            _diagnosticsDataType = diagnosticsDataType;

        public abstract string MainText { get; }

        public abstract string DiscriptionText { get; }

        public DiagnosticsDataType DiagnosticsDataType => _diagnosticsDataType;

        public virtual DiagnosticsDataRepresentationType DiagnosticsDataRepresentationType =>
            DiagnosticsDataRepresentationType.None;
    }
}
