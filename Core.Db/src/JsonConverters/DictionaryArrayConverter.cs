/*
 * Reads a JSON array of flat objects into an array of string-to-string dictionaries, turning each
 * value into text, and writes such an array back with camelOptions.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class DictionaryArrayConverter: JsonConverter<Dictionary<string, string>[]>
{
    static readonly JsonSerializerOptions camelOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    public override Dictionary<string, string>[] Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
        // Expects to start on the array's StartArray; an empty array reaches EndArray on the first
        // Read and gives an empty result.
        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndArray) return list.ToArray();
            // Each pass starts on an element's StartObject; this consumes it through EndObject,
            // with default settings rather than the caller's, and values arrive as boxed
            // JsonElement.
            var readerItem = JsonSerializer.Deserialize<Dictionary<string, object>>(ref reader);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> kvp in readerItem)
            {
                // A null JSON value has no object here, so it is stored as null. Add throws if
                // a key repeats.
                dict.Add(kvp.Key, kvp.Value?.ToString());
            }
            list.Add(dict);
        }
        // Reached only when the input ends before the closing bracket.
        throw new JsonException();
    }

    public override void Write(Utf8JsonWriter writer, Dictionary<string, string>[] value, JsonSerializerOptions options)
    {
        // PropertyNamingPolicy does not apply to dictionary keys, so keys are written exactly as
        // stored.
        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
