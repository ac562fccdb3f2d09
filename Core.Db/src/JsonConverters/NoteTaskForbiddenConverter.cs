/*
 * NoteTask counterpart of the note converters: it reads and writes through the shared camel-case
 * options and calls HandleForbidden on every value before serializing it.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Core.Db.Models;

namespace Core.Db.JsonConverters;

public class NoteTaskForbiddenConverter : JsonConverter<NoteTask>
{
    public override NoteTask Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return JsonSerializer.Deserialize<NoteTask>(ref reader, NoteForbiddenConverterBase.camelOptions);
    }

    public override void Write(Utf8JsonWriter writer, NoteTask value, JsonSerializerOptions options)
    {
        NoteForbiddenConverterBase.HandleForbidden(value);
        JsonSerializer.Serialize(writer, value, NoteForbiddenConverterBase.camelOptions);
    }
}
