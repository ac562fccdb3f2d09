/*
 * Round-trips PersonViewModelMongoWithAddress through its own camel-case options. In these
 * options, long? properties accept either a JSON number or a numeric string, and a blank string
 * gives null.
 */
using System.Text.Json.Serialization;
using System.Text.Json;
using Core.Db.Mongo;

namespace Core.Db.JsonConverters;

public class PersonViewModelMongoWithAddressConverter : JsonConverter<PersonViewModelMongoWithAddress>
{
    static readonly JsonSerializerOptions camelOptions = new JsonSerializerOptions{
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };
    /// <summary>
    /// Converters are added in the static constructor, before any serialization call can make the
    /// options read-only.
    /// </summary>
    static PersonViewModelMongoWithAddressConverter()
    {
        camelOptions.Converters.Add(new StringToNullableLongConverter());
        camelOptions.Converters.Add(new StringToLongConverter());
    }

    public override PersonViewModelMongoWithAddress Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return JsonSerializer.Deserialize<PersonViewModelMongoWithAddress>(ref reader, camelOptions);
    }

    public override void Write(
        Utf8JsonWriter writer,
        PersonViewModelMongoWithAddress value,
        JsonSerializerOptions options)
    {
        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
