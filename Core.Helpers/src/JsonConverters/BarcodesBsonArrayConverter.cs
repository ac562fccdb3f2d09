/*
 * Writes a BSON array value to JSON as a plain array of strings; reading JSON back into a
 * BsonValue is not supported and throws.
 */
using MongoDB.Bson;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using MoreLinq;

namespace Core.Helpers.JsonConverters;

public class BarcodesBsonArrayConverter : JsonConverter<BsonValue>
{
    public override BsonValue Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        throw new NotSupportedException();
    }

    public override void Write(Utf8JsonWriter writer, BsonValue value, JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        // Each element must be a BSON string, since AsString throws on any other element type.
        value.AsBsonArray.ForEach(x => writer.WriteStringValue(x.AsString));
        writer.WriteEndArray();
    }
}
