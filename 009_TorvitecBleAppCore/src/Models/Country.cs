using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Torvitec.BleApp.Core.Models
{
    /// <summary>
    /// A country as the phone number screens list it: its two-letter region code (e.g. "DE") and
    /// its name in the phone's language, for the regions the platform's cultures know.
    /// </summary>
    public class Country
    {
        public string CountryCode { get; private set; }

        public string CountryName { get; private set; }

        public static IList<Country> Init()
        {
            var language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                              .Select(culture => new RegionInfo(culture.Name))
                              .Where(region => region.TwoLetterISORegionName.Length == 2)
                              .GroupBy(region => region.TwoLetterISORegionName)
                              .Select(group => new Country { CountryCode = group.Key, CountryName = new RegionInfo(language + "-" + group.Key).NativeName })
                              .OrderBy(country => country.CountryName)
                              .ToList();
        }
    }
}
