/*
 * Turns ItemViewModelList into camel-cased JSON and back with a private options object that holds
 * StringToLongConverter, never the caller's options. For a record marked IsForbidden, Write first
 * replaces checkout and disposal data, item details, custody, case, people, media and child data
 * on the given instance with defaults, and that change remains on the object after the call.
 * Unflagged records are serialized as they stand. Reading never clears anything.
 */
using Core.Db.Mongo;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Core.Db.JsonConverters;

public class ItemViewModelListForbiddenConverter : JsonConverter<ItemViewModelList>
{
    static readonly JsonSerializerOptions camelOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };
    /// <summary>
    /// Registers the converter before camelOptions is used; once used, System.Text.Json no longer
    /// accepts new converters on it.
    /// </summary>
    static ItemViewModelListForbiddenConverter()
    {
        camelOptions.Converters.Add(new StringToLongConverter());
    }
    public override ItemViewModelList Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // typeToConvert and options are ignored; one whole JSON value is read with camelOptions.
        return JsonSerializer.Deserialize<ItemViewModelList>(ref reader, camelOptions);
    }
    public override void Write(Utf8JsonWriter writer, ItemViewModelList value, JsonSerializerOptions options)
    {
        if (value.IsForbidden)
        {
            // Checkout and disposal fields are cleared along with all the item fields below.
            value.CheckoutDate = null;
            value.CheckoutReason = null;
            value.DisposalDate = null;
            value.DisposalMethod = null;
            value.SequentialCaseId = null;
            value.SequentialCaseIdNested = null;
            // Barcode is non-nullable, so it is reset to Guid.Empty rather than null.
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
            value.CustodyOrgId = null;
            value.CustodyReason = null;
            value.CustodyReasonId = 0;
            value.RecoveredBy = null;
            value.RecoveredById = 0;
            value.SubmittedBy = null;
            value.SubmittedById = 0;
            value.Custodian = null;
            value.CustodianId = null;
            value.CurrentOfficeId = 0;
            value.CurrentOfficeName = null;
            value.CurrentOrgId = 0;
            value.CurrentOrgName = null;
            value.PrimaryCaseId = 0;
            value.PrimaryCaseNumber = null;
            // Empty lists instead of null, so these serialize as [] while the fields set to null
            // serialize as null, since camelOptions sets no ignore condition.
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
            // Uses the local time at the moment of writing, so a forbidden item is written with a
            // current creation date instead of a blank one.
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
            // Another empty list, written as [].
            value.SharedOrgIds = new List<long>();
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
            // Last field cleared; IsForbidden keeps its value and any property not named here is
            // written unchanged.
            value.FormDataParsed = null;
        }
        JsonSerializer.Serialize(writer, value, camelOptions);
    }
}
