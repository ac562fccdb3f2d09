/*
 * Turns CaseViewModel into camel-cased JSON and back, clearing nearly every field of a record
 * marked IsForbidden just before it is written. Both directions use a private static options
 * object with StringToLongConverter added, never the caller's options. Because Write mutates the
 * passed object, a forbidden case is still blanked after the call returns.
 */
using Core.Db.Mongo;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class CaseViewModelForbiddenConverter : JsonConverter<CaseViewModel>
{
    static readonly JsonSerializerOptions camelOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    static CaseViewModelForbiddenConverter()
    {
        camelOptions.Converters.Add(new StringToLongConverter());
    }
    /// <summary>
    /// typeToConvert and options are unused; one whole JSON value is read through camelOptions.
    /// </summary>
    public override CaseViewModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return JsonSerializer.Deserialize<CaseViewModel>(ref reader, camelOptions);
    }
    public override void Write(Utf8JsonWriter writer, CaseViewModel value, JsonSerializerOptions options)
    {
        if (value.IsForbidden)
        {
            value.Id = 0;
            // The four officer collections become empty lists instead of null, and camelOptions
            // sets no ignore condition, so they appear as [] while the cleared references appear
            // as null.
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
        }
        // Runs for every record; only forbidden ones are altered first.
        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
