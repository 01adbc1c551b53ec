/*
 * Converts a DateTime to whole seconds since 1970-01-01 UTC, e.g. 00:01:30.7 UTC gives 90.
 */
namespace AmplitudeLibrary.AmplitudeExtensions
{
    public static class DateTimeExtension
    {
        public static ulong AsUtcTimeStamp(this DateTime time)
        {
            return (ulong)(time.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }
    }
}
