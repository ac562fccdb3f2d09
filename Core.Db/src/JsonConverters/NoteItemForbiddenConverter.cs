/*
 * Reads and writes NoteItem through the shared camelOptions of NoteForbiddenConverterBase,
 * blanking a forbidden note in place just before it is written.
 */
using Core.Db.Models;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class NoteItemForbiddenConverter : JsonConverter<NoteItem>
{
	public override NoteItem Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
	{
		return JsonSerializer.Deserialize<NoteItem>(ref reader, NoteForbiddenConverterBase.camelOptions);
	}
	public override void Write(Utf8JsonWriter writer, NoteItem value, JsonSerializerOptions options)
	{
		// Must run before serializing; it changes the passed object, so the note stays blanked
		// after the call.
		NoteForbiddenConverterBase.HandleForbidden(value);
		JsonSerializer.Serialize(writer, value, NoteForbiddenConverterBase.camelOptions);
	}
}
