/*
 * An error-flagged report, with an implicit conversion that copies a success report's code and
 * message into a new error report.
 */
namespace UTIL.StateReportHandling
{
    public class ErrorReport : StateReport
    {
        /// <summary>
        /// Selects bits 20 to 23 of a code.
        /// </summary>
        public const int INTERCEPTABLE_ERROR_MASK = 0b00000000111100000000000000000000;

        public ErrorReport(int code, string message) : base(code, message)
        {
            this._reportState = StateReportEnum.ERROR;
        }

        // Implizite Umwandlungsfunktion deklarieren
        public static implicit operator ErrorReport(SuccessReport successReport)
        {
            // Prüfen, ob SuccessReport null ist
            if (successReport == null)
            {
                // A null success report converts to null rather than throwing.
                return null;
            }
            else
            {
                // Neues ErrorReport erstellen und Werte kopieren
                return new ErrorReport(successReport.Code, successReport.Message);
            }
        }
    }
}
