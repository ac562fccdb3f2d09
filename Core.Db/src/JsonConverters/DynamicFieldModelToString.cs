/*
 * Reads any JSON scalar into a string whatever its token type, and writes the string back as a
 * JSON string.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class DynamicFieldModelToString : JsonConverter<string>
{
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.False || reader.TokenType == JsonTokenType.True)
            return reader.GetBoolean().ToString();
        else if (reader.TokenType == JsonTokenType.Number)
        {
            // Example: 42 gives "42"; 3.5 fails TryGetInt64 and is kept as its raw text "3.5".
            if (reader.TryGetInt64(out long number))
                return number.ToString();
            using var document = JsonDocument.ParseValue(ref reader);
            return document.RootElement.GetRawText();
        }
        else
            return reader.GetString();
    }

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
    {
        // Always a JSON string, so a value read from true is written back as "True", not as a
        // boolean.
        writer.WriteStringValue(value);
    }
}
