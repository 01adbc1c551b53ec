/*
 * Kinds of diagnostics data, with explicit values 0 through 5.
 */
namespace Torvitec.App.Core.Models.DiagnosticModels
{
    public enum DiagnosticsDataType
    {
        Errors = 0,
        ServiceData = 1,
        MenuHistory = 2,
        DailyRides = 3,
        LearningTrip = 4,
        MaintenanceIndicator = 5
    }
}
