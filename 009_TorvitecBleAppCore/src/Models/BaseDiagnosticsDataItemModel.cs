namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// Base abstract class that defines the base properties for all diagnostic data models
    /// The base properties are designed to ensure that the ui can display all of these properties
    /// in an chained order
    /// </summary>
    public abstract class BaseDiagnosticsDataItemModel
    {
        /// <summary>
        /// Protected member for encapsulation of the 
        /// <see cref="DiagnosticsDataType" /> property
        /// </summary>
        protected DiagnosticsDataType _diagnosticsDataType;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="BaseDiagnosticsDataItemModel"/> class.
        /// </summary>
        /// <param name="diagnosticsDataType">Type of the diagnostics data.</param>
        public BaseDiagnosticsDataItemModel(DiagnosticsDataType diagnosticsDataType) =>
            _diagnosticsDataType = diagnosticsDataType;

        /// <summary>
        /// Gets the main text of the diagnostics data item.
        /// </summary>
        public abstract string MainText { get; }

        /// <summary>
        /// Gets the discription text of the diagnostics data item.
        /// </summary>
        public abstract string DiscriptionText { get; }

        /// <summary>
        /// Gets the type of the diagnostics data item.
        /// </summary>
        public DiagnosticsDataType DiagnosticsDataType => _diagnosticsDataType;

        /// <summary>
        /// Gets the type of representation diagnostics data item.
        /// </summary>
        public virtual DiagnosticsDataRepresentationType DiagnosticsDataRepresentationType => 
            DiagnosticsDataRepresentationType.NONE; // default value
    }
}
