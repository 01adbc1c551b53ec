/*
 * Stores a menu value snapshot in LiteDB as a document keyed by each index id in invariant text,
 * with the value stored as an integer. For example, index 12 with value -5 becomes field "12"
 * holding -5.
 */
using System;
using System.Globalization;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;
using LiteDB;

namespace Torvitec.BlueControl.Core.Storage.BsonMappings
{
    public class MenuValuesSnapshotMapping : IBsonMapping<IMenuValuesSnapshot>
    {
        public BsonValue Serialize(IMenuValuesSnapshot value)
        {
            // ToDictionary throws if two values share an index id, so a snapshot must hold each
            // index once.
            return new BsonDocument(value.ToDictionary(
                v => v.Index.Id.ToString(CultureInfo.InvariantCulture),
                v => new BsonValue((int)v.Value)));
        }

        /// <summary>
        /// Keys are parsed back as bytes, and values are narrowed to Int16.
        /// </summary>
        public IMenuValuesSnapshot Deserialize(BsonValue bson)
        {
            return new MenuValuesSnapshot(bson.AsDocument.Select(pair =>
                new MenuValue((MenuIndex)Byte.Parse(pair.Key, CultureInfo.InvariantCulture), (Int16)pair.Value.AsInt32)));
        }
    }
}
