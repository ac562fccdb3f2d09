/*
 * Defines in code the fixed catalogue of built-in workflow fields for the two object types, items
 * and cases. GetObjectTypes wraps the two field lists under ids 0 and 1, while WorkflowValidator
 * calls GetItemFields or GetCaseFields directly and compares workflow field names with each
 * Field's Name, so a Name here acts as a stored key as well as a label. Each Field pairs a Name
 * and an HtmlFieldType with an optional PropertyIdName and MongoFieldName. Some Select and
 * StorageLocation fields carry a GetValues lambda that queries the relational context for the
 * choices, scoped by organization or office id. Every call builds fresh lists and Field objects.
 */
using Core.Db.Mongo;
using Microsoft.EntityFrameworkCore;

namespace Core.Db.Models.WorkflowUtils;

public  static class Fields
{
    /// <summary>
    /// Object type names, which GetObjectTypes uses as the Name of the items and cases entries.
    /// </summary>
    public const string ItemObjectTypeName = "items";
    public const string CaseObjectTypeName = "cases";
    
    /// <summary>
    /// Ids follow position, 0 for items and 1 for cases, and each entry's WorkflowType matches its
    /// field list, so a caller that looks entries up by Id relies on this pairing.
    /// </summary>
    public static IEnumerable<ObjectType> GetObjectTypes()
    {
        return new List<ObjectType>()
        {
            new()
            {
                Id = 0,
                Name = ItemObjectTypeName,
                WorkflowType = WorkflowTypeEnum.Items,
                Fields =  GetItemFields()
            },
            new()
            {
                Id = 1,
                Name = CaseObjectTypeName,
                WorkflowType = WorkflowTypeEnum.Cases,
                Fields =  GetCaseFields()
            }
        };
    }
    
    /// <summary>
    /// Built-in item fields in display order. Renaming a Name makes workflows saved with the old
    /// name fail validation, because WorkflowValidator compares names exactly. Barcode and Active
    /// set neither PropertyIdName nor MongoFieldName, while the others set one or both. Location
    /// offers only locations of the given officeId, Category and Custody Reason offer rows linked
    /// to orgId, and Disposition Authorization Status offers every active status regardless of
    /// organization.
    /// </summary>
    public static IEnumerable<Field> GetItemFields()
    {
        return new List<Field>()
        {
            new Field()
            {
                Name = "Sequential Case Number",
                MongoFieldName = "SequentialCaseId",
                FieldType = HtmlFieldType.Number
            },
            new Field() {Name = "Barcode", FieldType = HtmlFieldType.Text},
            new Field()
            {
                Name = "Description", MongoFieldName = "DescriptionLC",
                FieldType = HtmlFieldType.Text
            },
            new Field() {Name = "Recovery Date", PropertyIdName = "RecoveryDate", FieldType = HtmlFieldType.Date},
            new Field()
            {
                Name = "Recovery Location", PropertyIdName = "RecoveryLocation", MongoFieldName = "RecoveryLocationLC",
                FieldType = HtmlFieldType.Text
            },
            new Field() {Name = "Active", FieldType = HtmlFieldType.Bool},
            new Field()
            {
                Name = "Location",
                FieldType = HtmlFieldType.StorageLocation,
                PropertyIdName = "LocationId",
                GetValues = (db, mongoDb, orgId, officeId) =>
                    db.Locations.Where(i => i.OfficeId == officeId).ToList().Select(i => new NameValueType()
                    {
                        Name = i.Name,
                        Value = i.Id
                    })
            },
            new Field()
            {
                Name = "Category", FieldType = HtmlFieldType.Select, PropertyIdName = "CategoryId",
                GetValues = (db, mongoDb, orgId, officeId) =>
                {
                    // Categories reach organizations through a link collection, so Organizations
                    // is included and a category is offered when any link has the selected orgId.
                    // ToList runs the query, and the projection to NameValueType then runs in
                    // memory. The officeId argument is not used here.
                    return db.Categories.Include(i => i.Organizations).Where(i => i.Organizations.Any(x => x.Organization_Id == orgId)).ToList()
                        .Select(i => new NameValueType()
                        {
                            Name = i.Name,
                            Value = i.Id
                        }).ToList();
                }
            },
            new Field()
            {
                Name = "Disposition Authorization Status", FieldType = HtmlFieldType.Select,
                PropertyIdName = "DispositionAuthorizationStatusId",
                GetValues = (db, mongoDb, orgId, officeId) =>
                    db.DispositionAuthorizationStatuses.Where(i=>i.Active).ToList().Select(i => new NameValueType()
                    {
                        Name = i.Name,
                        Value = i.Id
                    }).ToList()
            },
            new Field()
            {
                Name = "Custody Reason",
                FieldType = HtmlFieldType.Select,
                PropertyIdName = "CustodyReasonId",
                GetValues = (db, mongoDb, orgId, officeId) =>
                    db.CustodyReasons.Include(i => i.Organizations).Where(i => i.Organizations.Any(x => x.Organization_Id == orgId)).ToList().Select(i => new NameValueType()
                    {
                        Name = i.Name,
                        Value = i.Id
                    }).ToList()
            },
            new Field() {Name = "Recovered By", FieldType = HtmlFieldType.Person, PropertyIdName = "RecoveredById"},
            new Field()
            {
                Name = "Submitted By", FieldType = HtmlFieldType.User, PropertyIdName = "SubmittedById"
            },
            new Field()
            {
                Name = "Primary Case Number", PropertyIdName = "PrimaryCaseNumber", FieldType = HtmlFieldType.Text
            },
            new Field()
            {
                Name = "Primary Case Officer(s)", PropertyIdName = "PrimaryCaseOfficerIds",
                FieldType = HtmlFieldType.UsersAndGroups
            },
            new Field()
            {
                Name = "Make", MongoFieldName = "MakeLC",
                FieldType = HtmlFieldType.Text
            },
            new Field()
            {
                Name = "Model", MongoFieldName = "ModelLC",
                FieldType = HtmlFieldType.Text
            },
            new Field()
            {
                Name = "Serial Number", PropertyIdName = "SerialNumber",
                FieldType = HtmlFieldType.Text
            },
            new Field() {Name = "Sequential Org Number", PropertyIdName = "SequentialOrgId", FieldType = HtmlFieldType.Number},
            new Field()
            {
                Name = "Parent Item Id", PropertyIdName = "ParentItemId", FieldType = HtmlFieldType.Text
            },
            new Field()
            {
                Name = "Parent Item Description", PropertyIdName = "ParentItemDescription", FieldType = HtmlFieldType.Text
            },
            new Field() {Name = "Parent Sequential Org Number", PropertyIdName = "ParentSequentialOrgId", FieldType = HtmlFieldType.Number},
        };
    }
   
    /// <summary>
    /// Built-in case fields. Offense Type offers every offense type with no organization filter and
    /// projects inside the query, while Office offers only offices whose OrganizationId equals
    /// orgId; neither uses officeId.
    /// </summary>
    public static IEnumerable<Field> GetCaseFields()
    {
        return new List<Field>()
        {
            new Field()
            {
                // Like Offense Description and Offense Location, Case Number sets both a
                // PropertyIdName and a separate MongoFieldName.
                Name = "Case Number", PropertyIdName = "CaseNumber", MongoFieldName = "CaseNumberLC",
                FieldType = HtmlFieldType.Text
            },
            new Field()
            {
                Name = "Case Officer(s)", FieldType = HtmlFieldType.UsersAndGroups, PropertyIdName = "CaseOfficerIds"
            },
            new Field()
            {
                Name = "Offense Type",
                FieldType = HtmlFieldType.Select,
                PropertyIdName = "OffenseTypeId",
                GetValues = (db, mongoDb, orgId, officeId) => db.OffenseTypes.Select(i => new NameValueType()
                {
                    Name=i.Name,
                    Value = i.Id
                }).ToList()
            },
            new Field()
            {
                Name = "Offense Description",
                FieldType = HtmlFieldType.Text,
                PropertyIdName = "OffenseDescription",
                MongoFieldName = "OffenseDescriptionLC"
            },
            new Field()
            {
                Name = "Offense Location",
                FieldType = HtmlFieldType.Text,
                PropertyIdName = "OffenseLocation",
                MongoFieldName = "OffenseLocationLC"
            },
            new Field()
            {
                Name = "Offense Date",
                FieldType = HtmlFieldType.Date,
                PropertyIdName = "OffenseDate"
            },
            new Field()
            {
                Name = "Follow-Up Date",
                FieldType = HtmlFieldType.Date,
                PropertyIdName = "FollowUpDate"
            },
            new Field()
            {
                Name = "Active", FieldType = HtmlFieldType.Bool
            },
            new Field()
            {
                Name = "Office", FieldType = HtmlFieldType.Select, PropertyIdName = "OfficeId",
                GetValues = (db, mongoDb, orgId, officeId) => db.Offices
                    .Where(i => i.OrganizationId == orgId).Select(i => new NameValueType()
                    {
                        Name = i.Name,
                        Value = i.Id
                    }).ToList()
            },
            new Field()
            {
                Name = "Creator",
                FieldType = HtmlFieldType.User,
                PropertyIdName = "CreatorId"
            },
            new Field()
            {
                Name = "Created Date",
                FieldType = HtmlFieldType.Date,
                PropertyIdName = "CreatedDate"
            }
        };
    }
}
