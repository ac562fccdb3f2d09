/*
 * Serializes ItemHistoryViewModel in camel case and reads it back, both through a private static
 * options object with StringToLongConverter added, never the options passed by the caller. When
 * IsForbidden is set, Write first overwrites the item, custody, case, people, media and history
 * fields of the given instance with defaults, and that change stays on the object after the call.
 * Most fields become null or zero, collections of officers and shared orgs become empty lists, and
 * a few get fixed values such as Guid.Empty, ObjectId.Empty and HistoryType.Create. The object is
 * then written whether or not it was blanked.
 */
using Core.Db.Mongo;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class ItemHistoryViewModelForbiddenConverter : JsonConverter<ItemHistoryViewModel>
{
    static readonly JsonSerializerOptions camelOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    /// <summary>
    /// Runs before the first use of camelOptions, after which System.Text.Json refuses any further
    /// converter registration.
    /// </summary>
    static ItemHistoryViewModelForbiddenConverter()
    {
        camelOptions.Converters.Add(new StringToLongConverter());
    }
    public override ItemHistoryViewModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // typeToConvert and options are unused; the whole value is read through camelOptions.
        return JsonSerializer.Deserialize<ItemHistoryViewModel>(ref reader, camelOptions);
    }
    public override void Write(Utf8JsonWriter writer, ItemHistoryViewModel value, JsonSerializerOptions options)
    {
        if (value.IsForbidden)
        {
            value.SequentialCaseId = null;
            value.SequentialCaseIdNested = null;
            // Barcode is not nullable here, so it is reset to Guid.Empty instead of null.
            value.Barcode = Guid.Empty;
            value.Description = null;
            value.RecoveryDate = null;
            value.RecoveryLocationLatitude = null;
            value.RecoveryLocationLongitude = null;
            value.Active = false;
            value.Location = null;
            value.LocationId = null;
            value.FullLocation = null;
            value.LastLocation = null;
            value.LastLocationId = null;
            value.Status = null;
            value.StatusId = 0;
            value.Category = null;
            value.CategoryId = 0;
            value.CustodyReason = null;
            value.CustodyReasonId = 0;
            value.RecoveredBy = null;
            value.RecoveredById = 0;
            value.SubmittedBy = null;
            value.SubmittedById = 0;
            value.Custodian = null;
            value.CustodianId = null;
            value.CustodyOrgId = null;
            value.CurrentOfficeId = 0;
            value.CurrentOfficeName = null;
            value.CurrentOrgId = 0;
            value.CurrentOrgName = null;
            value.PrimaryCaseId = 0;
            value.PrimaryCaseNumber = null;
            // Empty lists rather than null, so under camelOptions, which sets no ignore condition,
            // these are written as [] while the nulled fields are written as null.
            value.PrimaryCaseOfficers = new List<string>();
            value.PrimaryCaseOfficerIds = new List<long>();
            value.PrimaryCaseOfficerGroups = new List<string>();
            value.PrimaryCaseOfficerGroupIds = new List<long>();
            value.PrimaryCaseOffenseType = null;
            value.PrimaryCaseOffenseTypeId = 0;
            value.IsPrimaryCaseRestricted = false;
            value.Make = null;
            value.Model = null;
            value.SerialNumber = null;
            value.CreatingOrgId = 0;
            // Uses the local clock at write time, so a forbidden record is written with the moment
            // it was serialized as its creation date, unlike the zero and null values around it.
            value.DateCreated = DateTime.Now;
            value.LoaningOrgId = null;
            value.IncomingOrgId = null;
            value.SequentialOrgId = 0;
            value.Cases = null;
            value.CaseModels = null;
            value.Media = null;
            value.MediaAmount = 0;
            value.RootMediaFolderId = 0;
            value.FormData = null;
            value.FormDataAmount = 0;
            value.Notes = null;
            value.NotesAmount = 0;
            value.Tags = null;
            value.TagsAmount = 0;
            value.Barcodes = null;
            value.BarcodesAmount = 0;
            value.Id = 0;
            value.SqlId = 0;
            value.People = null;
            value.PeopleIds = null;
            value.PeopleNames = null;
            value.PeopleGuids = null;
            value.ParentItemId = 0;
            value.ParentItemDescription = null;
            value.ParentSequentialOrgId = 0;
            value.ChildItems = null;
            value.ChildItemsAmount = 0;
            value.Tasks = null;
            value.TasksAmount = 0;
            value.HistoriesAmount = 0;
            value.Version = null;
            // HistoryId is an ObjectId, so it gets ObjectId.Empty rather than null.
            value.HistoryId = ObjectId.Empty;
            value.TimeStamp = null;
            value.HistoryUserId = 0;
            value.HistoryUserName = null;
            // The enum cannot be left empty, so HistoryType.Create is written for every forbidden
            // history entry whatever its real type was.
            value.HistoryType = HistoryType.Create;
            value.SeqOrgItemHistoryId = 0;
            // Last field cleared; IsForbidden itself is not changed and any property not named
            // above keeps its value.
            value.SharedOrgIds = new List<long>();
        }
        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
