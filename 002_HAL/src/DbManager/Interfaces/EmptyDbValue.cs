/*
 * Represents a value with no content: it keeps the category of what it wraps but always renders as
 * a fixed marker and yields default(T).
 */
using System;

namespace HAL.DbManager.Interfaces
{
    public class EmptyDbValue : DbValue
    {
        public EmptyDbValue(Object dbValue) : base(dbValue)
        {
        }

        protected override string ConvertDateTimeToString()
        {
            return ToString();
        }

        public override string ToString()
        {
            return $"[{nameof(EmptyDbValue)}]";
        }

        public override T GetValue<T>()
        {
            // Gives 0 for int and null for reference types.
            return default;
        }
    }
}
