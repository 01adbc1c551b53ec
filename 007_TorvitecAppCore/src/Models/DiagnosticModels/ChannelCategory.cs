/*
 * Channel categories with explicit values 1 through 17, so no member is 0 and
 * default(ChannelCategory) matches none of them.
 */
namespace Torvitec.App.Core.Models.DiagnosticModels
{
    public enum ChannelCategory
    {
        Gate = 1,
        Light = 2,
        Door = 3,
        Other = 4,
        Partial = 5,
        Open = 6,
        Close = 7,
        VentilationPosition = 8,
        Lock = 9,
        Unlock = 10,
        Stop = 11,
        Supply = 12,
        Temparature = 13,
        Mission = 14,
        LastError = 15,
        Diagnostic = 16,
        LogData = 17
    }
}
