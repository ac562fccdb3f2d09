/*
 * Checks MongoSearchOrderByCustomField, which sorts and pages Mongo items by a value inside their
 * form data and maps each page to view models. The constructor seeds one case and five items.
 * Search runs every query with the creating-org filter and the organization's field settings, and
 * asserts the total before returning the page. The tests cover ascending paging, descending order
 * with a second sort field, and the nulling of fields marked Hidden for the organization.
 */
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.FieldsSettings;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.Mongo;
using MongoDB.Bson;
using MongoDB.Driver;
using Stubs.Mongo;
using Xunit;

namespace Backend.Tests;

public class MongoSearchOrderTests : SqliteTests
{
    private readonly InMemoryMongoFactory mongo = new();
    /// <summary>
    /// The organization is created in SQLite by the constructor; items 1-4 belong to it and item 5
    /// to the next id.
    /// </summary>
    private readonly long orgId;

    // Items 1-3 hold form 7 with colour blue, amber, red (and form 2, whose colour must not count);
    // item 4 has no form data; item 5 belongs to another organization.
    public MongoSearchOrderTests()
    {
        using var db = dbFactory();
        orgId = TrackerContextTests.AddOrganization(db).org.Id;
        // All items reference case 1, seeded here.
        mongo.GetCollection<BsonDocument>("cases").InsertOne(new BsonDocument { { "_id", 1L }, { "CaseNumber", "C-1" }, { "OffenseTypeId", 1L }, { "OffenseType", "Theft" } });
        Items().InsertMany(new[] { "blue", "amber", "red", null, "amber" }.Select((colour, i) => Item(i + 1, i < 4 ? orgId : orgId + 1, colour)));
    }

    private IMongoCollection<BsonDocument> Items() => mongo.GetCollection<BsonDocument>("items");

    /// <summary>
    /// Each item's DateCreated has its id as the day of the month, so higher ids are newer; each
    /// item also gets a random GUID barcode.
    /// </summary>
    private static BsonDocument Item(long id, long org, string colour) => new()
    {
        { "_id", id }, { "Barcode", new BsonBinaryData(Guid.NewGuid(), GuidRepresentation.Standard) }, { "Description", "Item " + id },
        { "CurrentOfficeId", 1L }, { "CreatingOrgId", org }, { "DateCreated", new DateTime(2026, 1, (int)id) }, { "SequentialOrgId", id },
        { "Active", true }, { "LocationId", BsonNull.Value }, { "PrimaryCaseId", 1L }, { "SequentialCaseId", "1" }, { "StatusId", 1L }, { "CategoryId", 1L },
        { "FormData", colour == null ? new BsonArray() : new BsonArray { Form(2, "aaa"), Form(7, colour) } }
    };

    /// <summary>
    /// Each form entry holds a FormId and a Data document keyed by field name.
    /// </summary>
    private static BsonDocument Form(long formId, string colour) => new() { { "FormId", formId }, { "Data", new BsonDocument("colour", colour) } };

    /// <summary>
    /// expectedTotal counts all of the org's matches, not the page size: it is 4 unless a test
    /// inserts more items.
    /// </summary>
    private async Task<List<ItemViewModel>> Search(SearchViewModelBase model, long expectedTotal = 4)
    {
        var cache = ItemMongoFixture.HostDataCache(dbFactory, mongo);
        // AutoMap asks for the condensed mapping, which reads neither people nor item history.
        var mapper = ItemMongoFixture.HostMapper(dbFactory, mongo, cache);
        var search = new MongoSearchOrderByCustomField(new OrganizationFieldsSettingsHelper(dbFactory), mapper);
        // The filter limits results to orgId, so item 5 is never returned or counted.
        var (items, total) = await search.SearchOrderByCustomField<ItemViewModel>(model, Items(), Builders<BsonDocument>.Filter.Eq("CreatingOrgId", orgId), orgId, 100);
        Assert.Equal(expectedTotal, total);
        return items;
    }

    [Fact]
    public async Task SearchOrderByCustomField_PagesByTheFormFieldWithItemsWithoutTheFormLast()
    {
        // The key 7.colour means the colour field of form 7; form 2's aaa would sort first if it
        // were read.
        var first = await Search(new SearchViewModelBase { OrderBy = "7.colour", OrderByAsc = true, PageNumber = 1, PageSize = 2 });
        var second = await Search(new SearchViewModelBase { OrderBy = "7.colour", OrderByAsc = true, PageNumber = 2, PageSize = 2 });

        // Ascending order gives amber (2), blue (1), red (3), then item 4 with no form data last,
        // split two per page.
        Assert.Equal(new long[] { 2, 1 }, first.Select(i => i.Id));
        Assert.Equal(new long[] { 3, 4 }, second.Select(i => i.Id));
        Assert.Equal("Item 2", first[0].Description);
    }

    [Fact]
    public async Task SearchOrderByCustomField_DescendingThenByAStandardField()
    {
        // Item 6 repeats blue but is newer, with day 6.
        Items().InsertOne(Item(6, orgId, "blue"));

        var items = await Search(new SearchViewModelBase { OrderBy = "7.colour", OrderByAsc = false, ThenOrderBy = "DateCreated", ThenOrderByAsc = false, PageNumber = 1, PageSize = 5 }, 5);

        // Descending colour gives red 3, then the two blues newest first (6, then 1), then amber
        // 2, with item 4, which lacks the form, still last.
        Assert.Equal(new long[] { 3, 6, 1, 2, 4 }, items.Select(i => i.Id));
    }

    [Fact]
    public async Task SearchOrderByCustomField_ProjectsOutTheFieldsHiddenForTheOrganization()
    {
        using (var db = dbFactory())
        {
            // A Hidden mapping for Description in this organization.
            var field = new OrganizationField { EntityType = FieldEntityType.Item, Name = "Description", DisplayName = "Description" };
            db.OrganizationFields.Add(field);
            db.OrganizationFieldsMappings.Add(new OrganizationFieldsMapping { OrgId = orgId, OrganizationField = field, RecordType = FieldRecordType.Hidden });
            db.SaveChangesNoHistory();
        }

        var items = await Search(new SearchViewModelBase { OrderBy = "7.colour", OrderByAsc = true, PageNumber = 1, PageSize = 4 });

        Assert.Equal(new long[] { 2, 1, 3, 4 }, items.Select(i => i.Id));
        // The order is unchanged, but every Description comes back null.
        Assert.All(items, i => Assert.Null(i.Description));
    }
}
