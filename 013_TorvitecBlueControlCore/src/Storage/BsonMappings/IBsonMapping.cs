/*
 * Pairs a conversion of T into a LiteDB BsonValue with its inverse.
 */
using LiteDB;

namespace Torvitec.BlueControl.Core.Storage.BsonMappings
{
    public interface IBsonMapping<T>
    {
        BsonValue Serialize(T value);
        T Deserialize(BsonValue bson);
    }
}
