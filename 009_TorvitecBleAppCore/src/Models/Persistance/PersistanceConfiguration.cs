/*
 * Holds date-time format strings for persisted values. DateTimeFormats lists the primary format
 * first, then two alternatives.
 */
namespace Torvitec.BleApp.Core.Models.Persistance
{
    public class PersistanceConfiguration
    {
        public static string DateTimeFormat => "dd.MM.yyyy HH:mm.ss zzz";
        public static string[] DateTimeFormats => new[] { DateTimeFormat, "MM/dd/yyyy HH:mm:ss zzz", "dd.MM.yyyy HH:mm:ss zzz" };
    }
}
