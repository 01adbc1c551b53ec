/*
 * Common base for reports: the code and message are fixed at construction, while derived
 * constructors set the success or error state.
 */
namespace UTIL.StateReportHandling
{
    public abstract class StateReport : IStateReport
    {

        protected enum StateReportEnum
        {
            SUCCESS,
            ERROR
        }
        /// <summary>
        /// If a subclass leaves it unset, it stays SUCCESS, the enum's first value.
        /// </summary>
        protected StateReportEnum _reportState;

        public StateReport(int code, string message)
        {

            this.Message = message;
            this.Code = code;

        }

        public string Message { get; }
        public int Code { get; }

        public bool IsError
        {
            get { return this._reportState == StateReportEnum.ERROR; }
        }
        public bool IsSuccess
        {
            get { return this._reportState == StateReportEnum.SUCCESS; }
        }
    }
}
