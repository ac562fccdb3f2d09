/*
 * Extension helpers for the MongoDB driver that turn a BSON value into a nullable string, append
 * to an array that may be missing, and render a filter or aggregation pipeline as text.
 */
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace Core.Db.Helpers;

public static class BsonExtensions
{
    public static string? ToNullString(this BsonValue value)
    {
        return value == BsonNull.Value ? null : value.ToString();
    }

    public static BsonArray SafeAdd(this BsonArray array, BsonValue value)
    {
        // A null reference or a BsonNull array is replaced by a new empty array, so callers must
        // keep the returned array rather than the one they passed in.
        if (array is null || array.IsBsonNull)
        {
            array = new BsonArray();
        }
        array.Add(value);
        return array;
    }

    public static string RenderQueryToString<T>(this FilterDefinition<T> filter)
    {
        var serializerRegistry = BsonSerializer.SerializerRegistry;
        var documentSerializer = serializerRegistry.GetSerializer<T>();
        return filter
            .Render(documentSerializer, serializerRegistry)
            .ToJson();
    }

    public static string RenderQueryToString<T>(this IAggregateFluent<T> filter)
    {
        return filter.ToString();
    }
}
