/*
 * Reads a nullable DateTime from a JSON string or null, and writes it back as a string or null.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class StringToNullableDateTimeConverter : JsonConverter<DateTime?>
{
    public override DateTime? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Null)
            return null;

        // A number token throws here.
        var text = reader.GetString();

        // Empty or whitespace strings map to null.
        if (string.IsNullOrWhiteSpace(text))
            return null;

        // RoundtripKind keeps the zone: a trailing Z gives Kind Utc, an offset gives Local, and no
        // zone gives Unspecified.
        return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    public override void Write(Utf8JsonWriter writer, DateTime? value, JsonSerializerOptions options)
    {
        if (value.HasValue)
            writer.WriteStringValue(value.Value);
        else
            writer.WriteNullValue();
    }
}
