/*
 * Converts CaseHistoryViewModel to and from camel-cased JSON, and blanks a record flagged
 * IsForbidden before it is written. Read and Write both ignore the options passed in and use this
 * class's own camelOptions, which gets StringToLongConverter once in the static constructor. Write
 * changes the given instance in place, so after a forbidden record is written its fields stay
 * cleared for any later use of that same object.
 */
using Core.Db.Mongo;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class CaseHistoryViewModelForbiddenConverter: JsonConverter<CaseHistoryViewModel>
{
    /// <summary>
    /// Used in place of the caller's options; it registers no instance of this converter, so the
    /// nested Serialize and Deserialize calls do not come back here through these options.
    /// </summary>
    static readonly JsonSerializerOptions camelOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    /// <summary>
    /// Runs before camelOptions is first used; System.Text.Json locks an options object once it has
    /// been used, and adding a converter after that throws.
    /// </summary>
    static CaseHistoryViewModelForbiddenConverter()
    {
        camelOptions.Converters.Add(new StringToLongConverter());
    }
    public override CaseHistoryViewModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return JsonSerializer.Deserialize<CaseHistoryViewModel>(ref reader, camelOptions);
    }
    public override void Write(Utf8JsonWriter writer, CaseHistoryViewModel value, JsonSerializerOptions options)
    {
        // IsForbidden itself is not changed, and any property not named in this block keeps its
        // value.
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
            // new DateTime() is DateTime.MinValue, so the record is written with
            // 0001-01-01T00:00:00 as its creation date.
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
            value.HistoryId = null;
            value.TimeStamp = null;
            value.HistoryUserId = 0;
            value.HistoryUserName = null;
        }
        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
