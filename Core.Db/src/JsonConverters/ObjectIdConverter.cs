/*
 * Maps a MongoDB ObjectId to and from its 24-character hex string in JSON. Reading a non-string or
 * malformed value throws from GetString or ObjectId.Parse.
 */
using System.Text.Json.Serialization;
using System.Text.Json;
using MongoDB.Bson;

namespace Core.Db.JsonConverters;

public class ObjectIdConverter : JsonConverter<ObjectId>
{
    public override ObjectId Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        return ObjectId.Parse(reader.GetString());
    }

    public override void Write(
        Utf8JsonWriter writer,
        ObjectId value,
        JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }
}
