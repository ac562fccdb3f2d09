/*
 * Reads a JSON int, turning a null token into 0, and writes each int back as a plain JSON number.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class NullToIntConverter : JsonConverter<int>
{
    public override int Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A JSON null becomes zero, as NullToLongConverter does for long.
        if (reader.TokenType == JsonTokenType.Null) return default;

        // Throws for a string token or for a number outside the int range.
        return reader.GetInt32();
    }

    public override void Write(Utf8JsonWriter writer, int value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(value);
    }
}
