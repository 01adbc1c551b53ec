/*
 * Names the basis of a service indicator: none (disabled), door cycles, a timestamp, or either of
 * the two.
 */
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Models.DiagnosticModels;

namespace Torvitec.App.Core.DiagnosticModels
{
    public enum DiagnosticsDataServiceIndicatorType
    {
        ServiceDisabled,
        ServiceAtDoorCycles,
        ServiceAtTimeStamp,
        ServiceAtTimeStampOrDoorCylcles,
    }
}
