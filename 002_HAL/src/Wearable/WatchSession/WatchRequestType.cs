/*
 * Watch request kinds with display descriptions; NewData is 0, then 10 and 11.
 */
using System.ComponentModel;

namespace HAL.Wearable.WatchSession
{
    public enum WatchRequestType
    {

        [Description("NewData")]
        NewData,

        [Description("ExecutedChannel")]
        ExecutedChannel = 10,
        [Description("Single Message")]
        SingleMessage = 11
    }
}
