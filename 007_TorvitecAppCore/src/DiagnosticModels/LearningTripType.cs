/*
 * Kind of learning trip, fixed as Position 0 and Force 1.
 */
namespace Torvitec.App.Core.DiagnosticModels
{
    public enum LearningTripType
    {
        Position = 0,
        Force = 1,
    }
}
