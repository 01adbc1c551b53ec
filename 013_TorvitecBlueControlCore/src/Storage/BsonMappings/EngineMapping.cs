/*
 * Stores a device engine in LiteDB as the integer of its engine enum value. On read, the integer
 * is narrowed to ushort before being cast back to the engine enum.
 */
using Torvitec.BlueControl.Core.Device;
using LiteDB;

namespace Torvitec.BlueControl.Core.Storage.BsonMappings
{
    public class EngineMapping : IBsonMapping<Engine>
    {
        public BsonValue Serialize(Engine value)
        {
            return new BsonValue((int)value.Value);
        }

        public Engine Deserialize(BsonValue bson)
        {
            return new Engine((SAL.BlueConnect.API.Devices.EngineType.Engine)(ushort)bson.AsInt32);
        }
    }
}
