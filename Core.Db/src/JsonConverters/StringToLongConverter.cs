using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class StringToLongConverter : JsonConverter<long>
{
    public override long Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A bare number is read directly; a string holding a number is parsed.
        if (reader.TokenType == JsonTokenType.Number)
            return reader.GetInt64();

        return Convert.ToInt64(reader.GetString());
    }

    public override void Write(Utf8JsonWriter writer, long value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(value);
    }
}
