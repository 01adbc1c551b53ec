namespace Torvitec.App.Core.Models.DiagnosticModels
{
    /// <summary>
    /// Base of all diagnostic data items; the texts and the representation are what the list
    /// shows of an item.
    /// </summary>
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
