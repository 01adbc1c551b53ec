/*
 * Wraps a raw database value with a DbValueType category and maps between .NET types and those
 * categories. The constructor classifies the object once and stores both the category and the
 * object. Subclasses turn them into text or typed values. The two static methods convert type
 * descriptions without needing an instance.
 */
using System;
using UTIL.Helper;

namespace HAL.DbManager.Interfaces
{
    public abstract class DbValue : IDbValue
    {
        protected abstract string ConvertDateTimeToString();
        public abstract T GetValue<T>();

        public DbValue(object dbValue)
        {
            // Classification runs in the base constructor, before any subclass constructor body. A
            // null value or an unlisted type such as long or bool ends up as StringValue.
            DbValueType = CheckInputValueForType(dbValue);
            nativeValueType = dbValue;
        }

        public DbValueType DbValueType { get; private set; }

        public object nativeValueType { get; private set; }

        protected DbValueType CheckInputValueForType(object value)
        {
            DbValueType converted = DbValueType.StringValue;

            //kiểm tra từng loại
            if (value is string || value is String || value is Guid)
            {
                converted = DbValueType.StringValue;
            }
            else if (value is Single || value is decimal || value is Double)
            {
                // Single, decimal and double all share DoubleValue, so a decimal is later
                // formatted through double.
                converted = DbValueType.DoubleValue;
            }
            else if (value is DateTime)
            {
                converted = DbValueType.DateTimeValue;
            }
            else if (value is int)
            {
                // Only int matches here, so long, short or byte fall through to StringValue.
                // ConvertFromSystemType maps those types to IntValue instead.
                converted = DbValueType.IntValue;
            }
            else if (value is Byte[])
            {
                converted = DbValueType.BlobValue;
            }
            return converted;
        }

        /// <summary>
        /// Works on a Type rather than an instance and treats more types, bool included, as
        /// IntValue. Any type not listed, such as long, returns StringValue.
        /// </summary>
        public static DbValueType ConvertFromSystemType(Type type)
        {
            if (type == typeof(string) || type == typeof(char) || type == typeof(System.Guid))
            {
                return DbValueType.StringValue;
            }
            else if (type == typeof(ushort) || type == typeof(uint) || type == typeof(UInt64) || type == typeof(int) || type == typeof(short) || type == typeof(byte) || type == typeof(bool))
            {
                return DbValueType.IntValue;
            }
            else if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
            {
                return DbValueType.DoubleValue;
            }
            else if (type == typeof(byte[]))
            {
                return DbValueType.BlobValue;
            }
            else if (type == typeof(DateTime))
            {
                return DbValueType.DateTimeValue;
            }
            return DbValueType.StringValue;
        }

        /// <summary>
        /// The reverse mapping loses detail: DateTimeValue and PrimaryKeyValue reach the default
        /// branch and give string, and every integer category gives int.
        /// </summary>
        public static Type ConvertFromDbTypeToSytemType(DbValueType valueType)
        {
            switch (valueType)
            {
                case DbValueType.BlobValue:
                    return typeof(byte[]);
                case DbValueType.IntValue:
                    return typeof(int);
                case DbValueType.DoubleValue:
                    return typeof(double);
                case DbValueType.StringValue:
                default:
                    return typeof(string);
            }
        }
    }
}
