/*
 * Event payload that holds its report as an ErrorReport.
 */
namespace UTIL.StateReportHandling
{
    public class ErrorEventArgs
    {
        public ErrorReport Error { get; private set; }
        public ErrorEventArgs(ErrorReport error)
        {
            this.Error = error;
        }

        /// <summary>
        /// A success report is copied into a new ErrorReport; null stays null.
        /// </summary>
        public ErrorEventArgs(IStateReport error)
            : this(error?.IsSuccess == true ? (ErrorReport)(SuccessReport)error : (ErrorReport)error)
        { }
    }
}
