using System;

namespace HAL.DbManager.Interfaces
{
    /// <summary>
    /// Interface for a database value class for the platream specific database.
    /// If a new database should be implemented,
    /// it must use this interface.
    /// </summary>
    public interface IDbValue
    {
        /// <summary>
        /// Names the kind of value held. PrimaryKeyValue is a kind of its own, next to the plain
        /// data types.
        /// </summary>
        DbValueType DbValueType { get; }


        /// <summary>
        /// Held as object. Use GetValue&lt;T&gt; with the matching type to read it.
        /// </summary>
        object nativeValueType { get; }

        /// <summary>
        /// Method returns the native datavalue (int,double,string,DateTime) of the platform.
        /// </summary>
        /// <typeparam name="T">Datatype of the native value (int,double,string,DateTime)</typeparam>
        /// <returns>native datavalue (int,double,string,DateTime) of the platform</returns>
        T GetValue<T>();

    }
}
