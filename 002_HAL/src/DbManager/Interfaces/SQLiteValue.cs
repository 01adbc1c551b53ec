/*
 * Renders a wrapped value as text for SQLite and returns it cast to a requested type. ToString
 * picks a format from the category fixed at construction, and the date case calls the override
 * below.
 */
using System;
using System.Globalization;
using UTIL.Helper;

namespace HAL.DbManager.Interfaces
{
    internal class SQLiteValue : DbValue
    {
        public SQLiteValue(object dbValue) : base(dbValue)
        {
        }

        public override T GetValue<T>()
        {
            // This is a plain unboxing cast, so T must match the stored type exactly; for example,
            // an int read as long throws InvalidCastException.
            return (T)nativeValueType;
        }

        /// <summary>
        /// String expression of the value for SQLite
        /// </summary>
        public override string ToString()
        {
            if (nativeValueType == null)
            {
                // Null is handled before the category switch, so no branch below sees null.
                return "";
            }

            switch (DbValueType)
            {
                case DbValueType.StringValue:
                    return nativeValueType.ToString();

                // ToLower only affects exponents; for example, 1E+20 becomes 1e+20.
                case DbValueType.DoubleValue:
                    // Invariant culture, so the decimal separator is always a point.
                    return Convert.ToDouble(nativeValueType).ToString(CultureInfo.InvariantCulture).ToLower();

                case DbValueType.IntValue:
                    return nativeValueType.ToString().ToLower();

                case DbValueType.BlobValue:
                    return Convert.ToBase64String((byte[])nativeValueType);

                case DbValueType.DateTimeValue:
                    return ConvertDateTimeToString();

                case DbValueType.PrimaryKeyValue:
                    return nativeValueType.ToString();

                default:
                    return $"[{nameof(SQLiteValue)}]";
            }
        }

        protected override string ConvertDateTimeToString()
        {
            var data = (DateTime)nativeValueType;
            // The value is converted to UTC first, so Local and Unspecified kinds are shifted,
            // then written in the round-trip O format, which ends in Z.
            return data.ToUniversalTime().ToString("O");
        }
    }
}
