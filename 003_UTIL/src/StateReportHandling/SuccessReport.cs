namespace UTIL.StateReportHandling
{
    /// <summary>
    /// A report whose IsSuccess is true; converting an ErrorReport produces a new object with the
    /// same code and message, and null stays null.
    /// </summary>
    public class SuccessReport : StateReport
    {
        public SuccessReport(int code, string message) : base(code, message)
        {
            this._reportState = StateReportEnum.SUCCESS;
        }

        // Implizite Umwandlungsfunktion deklarieren
        public static implicit operator SuccessReport(ErrorReport errorReport)
        {
            // Prüfen, ob ErrorReport null ist
            if (errorReport == null)
            {
                return null;
            }
            else
            {
                // Neues SuccessReport erstellen und Werte kopieren
                return new SuccessReport(errorReport.Code, errorReport.Message);
            }
        }
    }
}
