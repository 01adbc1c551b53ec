namespace Torvitec.BleApp.Core.DataAnalysis.Data
{
    using System.Threading.Tasks;

    using Acr.UserDialogs;

    /// <summary>
    /// Fills the WorkbookData of a DataAnalysisRecord. Progress is reported to a dialog that the
    /// caller supplies, not to one the adapter creates.
    /// </summary>
    public interface IDataAnalysisRecordAdapter
    {
        /// <summary>
        /// Read the data for analysis into the <see cref="DataAnalysisRecord.WorkbookData"/>.
        /// </summary>
        /// <param name="record">The <see cref="DataAnalysisRecord"/> with data to store.</param>
        /// <param name="dialog">The <see cref="IProgressDialog"/> used to report progress to the user.</param>
        Task SaveDataIntoRecordAsync(DataAnalysisRecord record, IProgressDialog dialog);
    }
}
