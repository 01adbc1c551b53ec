/*
 * Months stored in a byte and numbered from zero, so January is 0 and December 11.
 */
namespace Torvitec.BlueControl.Core.Calendar
{
    public enum Month : byte
    {
        January = 0,
        February = 1,
        March = 2,
        April = 3,
        May = 4,
        June = 5,
        July = 6,
        August = 7,
        September = 8,
        October = 9,
        November = 10,
        December = 11
    }
}
