/*
 * Stores a device control in LiteDB as the integer of its product enum value and rebuilds a
 * Control from that integer on read.
 */
using Torvitec.BlueControl.Core.Device;
using LiteDB;

namespace Torvitec.BlueControl.Core.Storage.BsonMappings
{
    public class ControlMapping : IBsonMapping<Control>
    {
        public BsonValue Serialize(Control value)
        {
            return new BsonValue((int)value.Value);
        }

        public Control Deserialize(BsonValue bson)
        {
            return new Control((SAL.BlueConnect.API.Devices.Info.Product) bson.AsInt32);
        }
    }
}
