/*
 * Wrapper over a BsonDocument: string-keyed field access plus the inner document.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace Core.Db.Mongo
{
    public interface IBsonDocument
    {
        BsonValue this[string name] { get; set; }
        BsonDocument Inner { get; }
    }
}
