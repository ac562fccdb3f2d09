/*
 * Reads a long that may arrive as null or as an array. Null gives 0, and an empty array [] also
 * gives 0 after stepping to its end. Any other token must be a number. Writes plain numbers.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class NullToLongConverter : JsonConverter<long>
{
    public override long Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        long output = default;

        if (reader.TokenType == JsonTokenType.Null) return output;

        if (reader.TokenType == JsonTokenType.StartArray)
        {
            reader.Read();
            return output;
        }

        return reader.GetInt64();
    }

    public override void Write(Utf8JsonWriter writer, long value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(value);
    }
}
