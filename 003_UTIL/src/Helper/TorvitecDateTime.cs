/*
 * Converts between DateTime and two packed timestamp forms. The byte-array decoder reads a
 * little-endian 32-bit word of bit fields. The uint decoder and the DateTime encoder use a seconds
 * count built from the fixed units below, with year 2000 as zero and day and month stored from
 * zero. Only the uint decoder catches parse failures, turning them into DateTime.MinValue.
 */
using System;
using System.Globalization;

namespace UTIL.Helper
{
    public static class TorvitecDateTime
    {
        #region Constants
        /// <summary>
        /// Seconds per unit, each built from the previous one: 60, 3600, 86400, and a month fixed
        /// at 32 days (2764800) whatever the calendar month.
        /// </summary>
        private const byte MULTIPLIER_MINUTE = 60;
        private const ushort MULTIPLIER_STUNDE = 60 * MULTIPLIER_MINUTE;
        private const uint MULTIPLIER_TAG = 24 * MULTIPLIER_STUNDE;
        private const uint MULTIPLIER_MONAT = 32 * MULTIPLIER_TAG;
        private const uint MULTIPLIER_JAHR = 33177612;
        /// <summary>
        /// Years are stored as offsets from this base; the encoder and the byte decoder use a
        /// literal 2000 for the same base.
        /// </summary>
        private const uint REFERENZPUNKT_JAHR = 2000;
        #endregion

        /// <summary>
        /// Converts a byte array into System.DateTime based on the given EntitlementTimeStamp
        /// </summary>
        /// <param name="array">byte representation of the EntitlementTimeStamp</param>
        /// <returns>Converted DateTime</returns>
        public static DateTime FromTorvitecTimeStamp(byte[] array, bool isLastMonthError = false)
        {
            if (array.Length < 4)
            {
                // Fewer than four bytes returns MinValue instead of throwing.
                return DateTime.MinValue;
            }

            int entitlementTimeStamp = array[3] << 24 | array[2] << 16 | array[1] << 8 | array[0];
            // With array[0] as the lowest byte, the fields from low to high are bits 0-4, 5-10 and
            // 11-15, the month in bits 16-19 and the year offset in bits 20-27.
            var Second = (byte)(entitlementTimeStamp & 0x1f);
            var Minute = (byte)((entitlementTimeStamp >> 0x5) & 0x3f);
            var Hour = (byte)((entitlementTimeStamp >> 0xb) & 0x1f);
            var Month = (byte)((entitlementTimeStamp >> 0x10) & 0xf);
            var Year = (ushort)(((entitlementTimeStamp >> 0x14) & 0xff) + 2000);

            // The format takes the day from bits 11-15, the hour from bits 0-4 and the minute from
            // bits 5-10, with seconds fixed at 00; e.g. fields 14, 30, 20, month 6 and year 24
            // give 20.06.2024 14:30:00.
            var torvitecTimeString = String.Format("{2:D2}.{3:D2}.{4:D4} {0:D2}:{1:D2}:{5:D2}", Second, Minute, Hour, Month, Year, 00);
            // Nothing is caught here, so a field out of range, such as month 0 or an hour above
            // 23, makes ParseExact throw to the caller.
            return DateTime.ParseExact(torvitecTimeString, "dd.MM.yyyy HH:mm:ss", new CultureInfo("de-DE"));
        }

        /// <summary>
        /// Converts a uint into System.DateTime based on the given EntitlementTimeStamp
        /// </summary>
        /// <param name="timeStamp">uint representation of the EntitlementTimeStamp</param>
        /// <returns>Converted DateTime</returns>
        public static DateTime FromTorvitecTimeStamp(uint timeStamp, bool isLastMonthError = false)
        {
            try
            {
                byte Sekunde, Minute, Stunde, Tag, Monat;
                ushort Jahr;

                if (isLastMonthError == true)
                {
                    // This branch leaves day and month zero-based, so both come out one lower than
                    // in the branch below.
                    Sekunde = (byte)(((timeStamp % MULTIPLIER_JAHR) % MULTIPLIER_MONAT % MULTIPLIER_TAG % MULTIPLIER_STUNDE) % MULTIPLIER_MINUTE);
                    Minute = (byte)((((timeStamp - Sekunde) % MULTIPLIER_JAHR) % MULTIPLIER_MONAT % MULTIPLIER_TAG % MULTIPLIER_STUNDE) / MULTIPLIER_MINUTE);
                    Stunde = (byte)((((timeStamp - Sekunde - Minute) % MULTIPLIER_JAHR) % MULTIPLIER_MONAT % MULTIPLIER_TAG) / MULTIPLIER_STUNDE);
                    Tag = (byte)(((timeStamp - Sekunde - Minute - Stunde) % MULTIPLIER_JAHR % MULTIPLIER_MONAT) / MULTIPLIER_TAG);
                    Monat = (byte)((timeStamp - Sekunde - Minute - Stunde - Tag) % MULTIPLIER_JAHR / MULTIPLIER_MONAT);
                    Jahr = (ushort)((timeStamp - Sekunde - Minute - Stunde - Tag - Monat) / MULTIPLIER_JAHR + REFERENZPUNKT_JAHR);

                    // A zero month is re-read against the previous year; e.g. 797472288, which the
                    // encoder makes from 15 Jan 2024, gives day 14 and month 0, then 14.12.2023
                    // 00:00:12.
                    if (Monat == 0)
                    {
                        Jahr = (ushort)((timeStamp - (timeStamp % MULTIPLIER_JAHR)) / MULTIPLIER_JAHR - 1);
                        Monat = (byte)(((timeStamp - Jahr * MULTIPLIER_JAHR) - (timeStamp - Jahr * MULTIPLIER_JAHR) % MULTIPLIER_MONAT) / MULTIPLIER_MONAT);
                        Tag = (byte)((timeStamp - Jahr * MULTIPLIER_JAHR - Monat * MULTIPLIER_MONAT - ((timeStamp - Jahr * MULTIPLIER_JAHR - Monat * MULTIPLIER_MONAT) % MULTIPLIER_TAG)) / MULTIPLIER_TAG);
                        Stunde = (byte)((timeStamp - Jahr * MULTIPLIER_JAHR - Monat * MULTIPLIER_MONAT - Tag * MULTIPLIER_TAG - ((timeStamp - Jahr * MULTIPLIER_JAHR - Monat * MULTIPLIER_MONAT - Tag * MULTIPLIER_TAG) % MULTIPLIER_STUNDE)) / MULTIPLIER_STUNDE);
                        Minute = (byte)(((timeStamp - Jahr * MULTIPLIER_JAHR - Monat * MULTIPLIER_MONAT - Tag * MULTIPLIER_TAG) - Stunde * MULTIPLIER_STUNDE - ((timeStamp - Jahr * MULTIPLIER_JAHR - Monat * MULTIPLIER_MONAT - Tag * MULTIPLIER_TAG) - Stunde * MULTIPLIER_STUNDE) % MULTIPLIER_MINUTE) / MULTIPLIER_MINUTE);
                        Sekunde = (byte)((timeStamp - Jahr * MULTIPLIER_JAHR - Monat * MULTIPLIER_MONAT - Tag * MULTIPLIER_TAG) - Stunde * MULTIPLIER_STUNDE - Minute * MULTIPLIER_MINUTE);
                        Jahr = (ushort)(Jahr + 2000);
                    }

                    var torvitecTimeString = $"{Tag:D2}.{Monat:D2}.{Jahr:D4} {Stunde:D2}:{Minute:D2}:{Sekunde:D2}";
                    // A day of 0, as for the first of a month in this branch, fails to parse and
                    // ends in the catch.
                    return DateTime.ParseExact(torvitecTimeString, "dd.MM.yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                }
                else
                {
                    // Each unit is peeled off in turn: remainders give seconds, minutes and hours,
                    // day and month get 1 added back, and what is left divided by the year unit,
                    // plus 2000, gives the year.
                    Sekunde = (byte)(((timeStamp % MULTIPLIER_JAHR) % MULTIPLIER_MONAT % MULTIPLIER_TAG % MULTIPLIER_STUNDE) % MULTIPLIER_MINUTE);
                    Minute = (byte)((((timeStamp - Sekunde) % MULTIPLIER_JAHR) % MULTIPLIER_MONAT % MULTIPLIER_TAG % MULTIPLIER_STUNDE) / MULTIPLIER_MINUTE);
                    Stunde = (byte)(((timeStamp - Sekunde - Minute * MULTIPLIER_MINUTE) % MULTIPLIER_JAHR % MULTIPLIER_MONAT % MULTIPLIER_TAG) / MULTIPLIER_STUNDE);
                    Tag = (byte)(((timeStamp - Sekunde - Minute * MULTIPLIER_MINUTE - Stunde * MULTIPLIER_STUNDE) % MULTIPLIER_JAHR % MULTIPLIER_MONAT) / MULTIPLIER_TAG + 1);
                    Monat = (byte)(((timeStamp - Sekunde - Minute * MULTIPLIER_MINUTE - Stunde * MULTIPLIER_STUNDE - (Tag - 1) * MULTIPLIER_TAG) % MULTIPLIER_JAHR) / MULTIPLIER_MONAT + 1);
                    // E.g. 811780493 decodes to 5 s, 30 min, 14 h, day 20, month 6, year 2024,
                    // i.e. 20.06.2024 14:30:05.
                    Jahr = (ushort)((timeStamp - Sekunde - Minute * MULTIPLIER_MINUTE - Stunde * MULTIPLIER_STUNDE - (Tag - 1) * MULTIPLIER_TAG - (Monat - 1) * MULTIPLIER_MONAT) / MULTIPLIER_JAHR + REFERENZPUNKT_JAHR);

                    var torvitecTimeString = $"{Tag:D2}.{Monat:D2}.{Jahr:D4} {Stunde:D2}:{Minute:D2}:{Sekunde:D2}";
                    return DateTime.ParseExact(torvitecTimeString, "dd.MM.yyyy HH:mm:ss", CultureInfo.CurrentCulture);
                }
            }
            catch
            {
                // Any parse failure, such as day 0 or a 31.02 that the 32-day month allows,
                // becomes MinValue.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converts a System.DateTime into a uint this way representing Torvitec's EntitlementTimeStamp
        /// </summary>
        /// <param name="dateTime">DateTime to be converted</param>
        /// <returns>Converted uint</returns>
        public static uint ToTorvitecTimeStamp(this DateTime dateTime)
        {
            // Milliseconds are dropped; e.g. 2024-06-20 14:30:05 gives 52205 + 19*86400 +
            // 5*2764800 + 24*33177612 = 811780493. In an unchecked context, years before 2000 and
            // from 2130 on fall outside uint range and wrap.
            uint InputEnti = (uint)(0 + dateTime.Second  + dateTime.Minute * MULTIPLIER_MINUTE + dateTime.Hour * MULTIPLIER_STUNDE) +
                (uint)((dateTime.Day - 1) * MULTIPLIER_TAG) + (uint)((dateTime.Month - 1) * MULTIPLIER_MONAT) + (uint)((dateTime.Year - 2000) * MULTIPLIER_JAHR);

            return InputEnti;
        }
    }
}
