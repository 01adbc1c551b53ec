namespace SAL.DynamicStorage
{
    /// <summary>
    /// Encapsulates serialization mechanisms for a dynamic storage
    /// </summary>
    public interface IStorageSerialization
    {
        /// <summary>
        /// Serializes a raw object with the implemented serialization implementation
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        string Serialize<T>(T data);


        /// <summary>
        /// Deserializes a serialized object back into the object based on the implemented serialization implementation
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serializedObject"></param>
        /// <returns></returns>
        T Deserialize<T>(string serializedObject);
    }
}
