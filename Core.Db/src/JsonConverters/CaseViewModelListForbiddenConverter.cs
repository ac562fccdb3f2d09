/*
 * Serializes CaseViewModelList in camel case and reads it back with the same private options,
 * which carry StringToLongConverter. When IsForbidden is set, Write overwrites the case fields
 * with zero, false, null or empty lists on the caller's own instance before serializing, so the
 * change outlives the call. Reading never blanks anything.
 */
using Core.Db.Mongo;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class CaseViewModelListForbiddenConverter: JsonConverter<CaseViewModelList>
{
    static readonly JsonSerializerOptions camelOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    /// <summary>
    /// Must add the converter before any use of camelOptions, since a used options object can no
    /// longer be changed.
    /// </summary>
    static CaseViewModelListForbiddenConverter()
    {
        camelOptions.Converters.Add(new StringToLongConverter());
    }
    public override CaseViewModelList Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return JsonSerializer.Deserialize<CaseViewModelList>(ref reader, camelOptions);
    }
    public override void Write(Utf8JsonWriter writer, CaseViewModelList value, JsonSerializerOptions options)
    {
        if (value.IsForbidden)
        {
            value.Id = 0;
            value.CaseOfficerIds = new List<long>();
            value.CaseOfficers = new List<string>();
            value.CaseOfficerGroupIds = new List<long>();
            value.CaseOfficerGroups = new List<string>();
            value.OffenseTypeId = 0;
            value.OffenseType = null;
            value.OffenseDescription = null;
            value.OffenseLocation = null;
            value.OffenseDate = null;
            value.FollowUpDate = null;
            value.Active = false;
            value.OfficeName = null;
            value.CreatorId = 0;
            value.Creator = null;
            // Example: a forbidden entry is written with createdDate 0001-01-01T00:00:00, the
            // default DateTime.
            value.CreatedDate = new System.DateTime();
            value.OrganizationName = null;
            value.Items = null;
            value.NextItemId = null;
            value.Media = null;
            value.MediaAmount = 0;
            value.RootMediaFolderId = 0;
            value.FormData = null;
            value.FormDataAmount = 0;
            value.Notes = null;
            value.NotesAmount = 0;
            value.ItemsNotesAmount = 0;
            value.Tags = null;
            value.TagsAmount = 0;
            value.PeopleAmount = 0;
            value.TasksAmount = 0;
            value.HistoriesAmount = 0;
            value.ClosedDate = null;
            value.ReviewDate = null;
            value.PermissionAmount = 0;
            value.Version = null;
            // Cleared along with the case fields; no other member of the list model is touched
            // here.
            value.FormDataParsed = null;
        }
        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
