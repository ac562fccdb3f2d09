/*
 * Reads long? from either a JSON number or a numeric string. For example, "42" gives 42 and an
 * empty or whitespace-only string gives null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class StringToNullableLongConverter : JsonConverter<long?>
{
    public override long? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number)
            return reader.GetInt64();

        var stringNumber = reader.GetString();

        if (string.IsNullOrWhiteSpace(stringNumber))
            return null;

        // Convert.ToInt64 throws FormatException for non-numeric text such as "abc" and
        // OverflowException for values outside the range of long.
        return Convert.ToInt64(reader.GetString());
    }

    public override void Write(Utf8JsonWriter writer, long? value, JsonSerializerOptions options)
    {
        if (value.HasValue)
        {
            writer.WriteNumberValue(value.Value);
        }
    }
}
