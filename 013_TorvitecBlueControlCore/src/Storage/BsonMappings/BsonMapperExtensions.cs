using LiteDB;

namespace Torvitec.BlueControl.Core.Storage.BsonMappings
{
    public static class BsonMapperExtensions
    {
        /// <summary>
        /// Lets the mapper store and read T through the mapping; returns the mapper so
        /// registrations can be chained.
        /// </summary>
        public static BsonMapper RegisterMapping<TMapping, T>(this BsonMapper mapper)
            where TMapping : IBsonMapping<T>, new()
        {
            var mapping = new TMapping();
            mapper.RegisterType<T>(mapping.Serialize, mapping.Deserialize);
            return mapper;
        }
    }
}
