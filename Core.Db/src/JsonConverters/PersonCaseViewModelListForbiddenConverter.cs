/*
 * Converts PersonCaseViewModelList through private camel-case options that also carry
 * StringToLongConverter. When IsForbidden is set, writing first replaces the case, officer,
 * offense, media, note and count fields with empty lists, zeros or nulls. The result still
 * serializes as a full object with the same property names.
 */
using Core.Db.Mongo;
using MongoDB.Bson.Serialization.Serializers;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class PersonCaseViewModelListForbiddenConverter : JsonConverter<PersonCaseViewModelList>
{
    /// <summary>
    /// Built once per type and filled in the static constructor before first use. Because these are
    /// not the caller's options, converters registered elsewhere are not applied inside this type.
    /// </summary>
    static readonly JsonSerializerOptions camelOptions = new JsonSerializerOptions{
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };

    static PersonCaseViewModelListForbiddenConverter()
    {
        camelOptions.Converters.Add(new StringToLongConverter());
    }

    public override PersonCaseViewModelList Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return JsonSerializer.Deserialize<PersonCaseViewModelList>(ref reader, camelOptions);
    }

    public override void Write(Utf8JsonWriter writer, PersonCaseViewModelList value, JsonSerializerOptions options)
    {
        // Officer lists become empty lists rather than null, CreatedDate becomes DateTime.MinValue
        // and Active becomes false. Fields not named here, including IsForbidden itself, are
        // written as they are.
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
            value.CreatedDate = DateTime.MinValue;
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
            value.FormDataParsed = null;
            value.PersonType = null;
            value.CaseNotes = null;
        }

        // Serialized with camelOptions, so the caller's naming policy and converters do not apply.
        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
