/*
 * Serializes a NoteViewModel with the shared camel-case options. When IsForbidden is set, it first
 * blanks the note's identifiers and text, so the JSON keeps a note's shape without its data.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Core.Db.Mongo;

namespace Core.Db.JsonConverters;

public class NoteViewModelForbiddenConverter : JsonConverter<NoteViewModel>
{
    public override NoteViewModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return JsonSerializer.Deserialize<NoteViewModel>(ref reader, NoteForbiddenConverterBase.camelOptions);
    }

    public override void Write(Utf8JsonWriter writer, NoteViewModel value, JsonSerializerOptions options)
    {
        // Ids become 0 and texts null. Date is set to the current UTC time rather than cleared,
        // and IsForbiddenToUpdate is forced to true. Fields not listed here are written unchanged.
        if (value.IsForbidden)
        {
            value.Id = 0;
            value.EntityId = 0;
            value.EntityName = null;
            value.Text = null;
            value.UserId = 0;
            value.NoteCategoryId = null;
            value.OfficeId = 0;
            value.OrganizationId = 0;
            value.Date = DateTime.UtcNow;
            value.IsForbiddenToUpdate = true;
            value.EntityOrganizationId = 0;
        }
        
        JsonSerializer.Serialize(writer, value, NoteForbiddenConverterBase.camelOptions);
    }
}
