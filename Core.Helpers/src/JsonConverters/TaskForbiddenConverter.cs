/*
 * Serializes task view models with camel-case property names, first blanking the listed fields of
 * a forbidden task so only placeholder values and the forbidden flag reach the JSON; reading uses
 * the same camel-case options.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.JsonConverters;

public class TaskForbiddenConverter : JsonConverter<TaskViewModel>
{
    private static readonly JsonSerializerOptions camelOptions =
        new() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

    public override TaskViewModel Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options
    )
    {
        // The passed options are ignored here and on write, and camelOptions carries no
        // converters, so these calls do not re-enter this converter.
        return JsonSerializer.Deserialize<TaskViewModel>(ref reader, camelOptions);
    }

    public override void Write(
        Utf8JsonWriter writer,
        TaskViewModel value,
        JsonSerializerOptions options
    )
    {
        if (value.IsForbidden)
        {
            // The value passed in is changed in place, so the caller's object keeps these blanked
            // values after writing.
            value.Id = 0;
            value.TaskNumber = null;
            value.UserId = 0;
            value.UserGroupId = 0;
            value.Title = null;
            value.Message = null;
            // DateCreated gets the current time rather than null, so this field still differs
            // between calls.
            value.DateCreated = DateTimeOffset.Now;
            value.DateUpdated = null;
            value.StatusId = TskStatus.New;
            value.SourceId = null;
            value.AssignedUsers = null;
            value.UserGroups = null;
            value.Notes = null;
            value.IsOwner = false;
            value.OfficeId = 0;
            value.RootMediaFolderId = null;
            value.MediaAmount = 0;
            value.DueDate = null;
        }

        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
