/*
 * Supplies the date-time format strings for persisted values. DateTimeFormats puts the primary
 * format first, followed by two alternative patterns, and builds a new array on each access.
 */
namespace Torvitec.App.Core.Models
{
    public class PersistanceConfiguration
    {
        public static string DateTimeFormat => "dd.MM.yyyy HH:mm.ss zzz";
        public static string[] DateTimeFormats => new[] { DateTimeFormat, "MM/dd/yyyy HH:mm:ss zzz", "dd.MM.yyyy HH:mm:ss zzz" };
    }
}
