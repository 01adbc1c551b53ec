/*
 * How diagnostics data is presented, numbered 0 to 8, with None as 8 rather than 0.
 */
namespace Torvitec.App.Core.Models.DiagnosticModels
{
    public enum DiagnosticsDataRepresentationType
    {
        LearningTrip = 0,
        Maintenance = 1,
        Info = 2,
        RideUp = 3,
        RideDown = 4,
        Ventilation = 5,
        Error = 6,
        AllFine = 7,
        None = 8,
    }
}
