/*
 * Converts member values to and from stored text by type, and string arrays are the only handled
 * case. Any other type, a null type or value, or a value whose runtime type does not match returns
 * null. Both directions get a new StringArraySerialization from the private builder.
 */
using System;

namespace SAL.DynamicStorage
{
    public static class SerializationFactory
    {
        private static IStorageSerialization SerializationFactoryBuilder(Type type)
        {
            if (type == typeof(String[]))
            {
                return new StringArraySerialization();
            }

            return null;
        }
        

        public static Object DeserializeValue(Type type, Object value)
        {
            if (type is null || value is null)
                return null;
        
            // A stored value must arrive as a string to be split back into string[]; any other
            // stored type returns null.
            if (type == typeof(String[]) && value.GetType() == typeof(String))
            {
                return SerializationFactoryBuilder(type).Deserialize<String[]>((String) value);
            }

            return null;
        }

        public static String SerializeValue(Type type, Object value)
        {
            if (type is null || value is null)
                return null;

            if (type == typeof(String[]) && value.GetType() == typeof(String[]))
            {
                return SerializationFactoryBuilder(type).Serialize<String[]>((String[])value);
            }

            return null;
        }
    }
}
