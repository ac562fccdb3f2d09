/*
 * Reads any JSON value into a loosely typed object: booleans, numbers as int, long or double,
 * strings as DateTime when they parse as one, objects as their raw text, and arrays as lists. On
 * write, null becomes JSON null and every other value becomes a JSON string built from ToString,
 * so a number or boolean read in comes back out as a string.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class StringToObjectConverter : JsonConverter<object?>
{
    public override object? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.True:
                return true;

            case JsonTokenType.False:
                return false;

            case JsonTokenType.Number:
                // The narrowest type wins: 5 reads as int, 3000000000 as long and 1.5 as double.
                if (reader.TryGetInt32(out int i))
                {
                    return i;
                }
                else if (reader.TryGetInt64(out long l))
                {
                    return l;
                }
                return reader.GetDouble();

            case JsonTokenType.String:
                // Any string that TryGetDateTime accepts as ISO 8601 comes back as a DateTime
                // rather than as text.
                if (reader.TryGetDateTime(out DateTime datetime))
                {
                    return datetime;
                }
                return reader.GetString();

            // Unlike top-level numbers, numbers inside an array are tried as long first, so [5]
            // gives a list holding 5 as a long, not an int.
            case JsonTokenType.StartArray:
                List<object> items = new List<object>();
                // Within arrays only numbers, as long (or double when fractional), and objects, as
                // their ToString text, are kept. Strings, booleans and nested arrays are skipped.
                while (reader.Read())
                {
                    if (reader.TokenType == JsonTokenType.Number)
                    {
                        if (reader.TryGetInt64(out long n))
                        {
                            items.Add(n);
                        }
                        else
                        {
                            items.Add(reader.GetDouble());
                        }
                    }
                    if (reader.TokenType == JsonTokenType.EndArray)
                    {
                        return items;
                    }
                    if (reader.TokenType == JsonTokenType.StartObject)
                    {
                        // With default object handling this yields a JsonElement, whose ToString
                        // is the object's raw JSON text. The reader is left on the object's
                        // EndObject.
                        object jsonObject = JsonSerializer.Deserialize<object>(ref reader, options);
                        items.Add(jsonObject.ToString());
                    }
                    if (reader.TokenType == JsonTokenType.StartArray) reader.Skip();
                }
                return items;

            case JsonTokenType.StartObject:
                return JsonSerializer.Deserialize<object>(ref reader, options).ToString();

            case JsonTokenType.Null:
                return null;

            default:
                // The parsed element is cloned because the document's pooled memory is released
                // when it is disposed.
                using (JsonDocument document = JsonDocument.ParseValue(ref reader))
                {
                    return document.RootElement.Clone();
                }
        }
    }

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
    {
        // Lists and numbers are also written through ToString, not as JSON arrays or numbers.
        writer.WriteStringValue(value != null ? value.ToString() : null);
    }
}
