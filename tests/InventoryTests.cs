/*
 * Tests the discrepancy-report and manual-inventory helpers against an in-memory Mongo item store
 * and the SQLite context inherited from SqliteTests. One DiscReportMethods, built in the
 * constructor, serves every test, and ManualInventoryHelper wraps it to narrow a Mongo filter.
 * Tests seed Mongo documents through Item or inline BsonDocuments and seed SQL rows through
 * short-lived contexts. They then check subset sizes, location filters, paging and search of
 * report summaries, case-number filling and the item lookup by barcode.
 */
using Core.Db;
using Core.Db.Models;
using Core.Helpers.DiscrepancyReports;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Inventory;
using Core.Helpers.Locations;
using Microsoft.Data.Sqlite;
using MongoDB.Bson;
using MongoDB.Driver;
using Stubs.Mongo;
using Xunit;

namespace Backend.Tests;

public class InventoryTests : SqliteTests
{
    /// <summary>
    /// Each test instance gets its own in-memory store, so items inserted by one test never reach
    /// another; reports reads from this same instance.
    /// </summary>
    private readonly InMemoryMongoFactory mongo = new();
    private readonly DiscReportMethods reports;

    public InventoryTests()
    {
        // Assigned in the constructor because a field initializer cannot read the instance members
        // dbFactory and mongo.
        reports = new DiscReportMethods(dbFactory, AutomapperTests.Mapper(), mongo, new LocationHelper(dbFactory));
    }

    /// <summary>
    /// A minimal item document holding the id and the three fields the filters in these tests read:
    /// creating org, custody org and location.
    /// </summary>
    private static BsonDocument Item(long id, long creatingOrg, long custodyOrg, long locationId) =>
        new() { { "_id", id }, { "CreatingOrgId", creatingOrg }, { "CustodyOrgId", custodyOrg }, { "LocationId", locationId } };

    [Fact]
    public async Task ManualInventory_NarrowsTheSearchToARandomSubsetOfTheJobsSize()
    {
        var items = mongo.GetCollection<BsonDocument>("items");
        // Twelve items, all at location 5: ids 1-10 are created by org 1 and ids 11 and 12 by org
        // 2, so the org filter below matches ten.
        items.InsertMany(Enumerable.Range(1, 12).Select(i => Item(i, i <= 10 ? 1 : 2, 1, 5)));
        var byOrg = Builders<BsonDocument>.Filter.Eq("CreatingOrgId", 1L);

        // Subset type 1 with 30 is a percentage: 30% of the ten matches gives 3, and the returned
        // filter must still leave out org 2's items.
        var filter = await new ManualInventoryHelper(mongo, reports)
            .AdjustFilterToReturnSubsetOfResults(byOrg, new ExportJob { SubsetTypeSelection = 1, QuantityOrPercentageOfItems = 30 });

        var found = items.Find(filter).ToList();
        Assert.Equal(3, found.Select(d => d["_id"].AsInt64).Distinct().Count());
        // Every document found must still meet the original CreatingOrgId condition, so narrowing
        // adds to the filter instead of replacing it.
        Assert.All(found, d => Assert.Equal(1L, d["CreatingOrgId"].AsInt64));
    }

    [Fact]
    public void DiscReport_SubsetCountIsAllAPercentageOrACap()
    {
        // Local shorthand: matches is the total hit count, type picks the subset rule and amount
        // is the quantity or percentage.
        long Count(long matches, int type, int amount) =>
            reports.GetCountOfItemsToReturnForSearch(matches, new ExportJob { SubsetTypeSelection = type, QuantityOrPercentageOfItems = amount });

        // Type 0 returns every match whatever the amount.
        Assert.Equal(250, Count(250, 0, 10));
        // Type 1 is a percentage rounded down: 15% of 250 is 37.5, giving 37.
        Assert.Equal(37, Count(250, 1, 15));
        // A percentage of 0 or above 100 falls back to all 250 matches instead of none or more
        // than exist.
        Assert.Equal(250, Count(250, 1, 0));
        Assert.Equal(250, Count(250, 1, 150));
        // Type 2 is a cap: 40 matches under a cap of 100 stay 40, while 400 matches are cut to
        // 100.
        Assert.Equal(40, Count(40, 2, 100));
        Assert.Equal(100, Count(400, 2, 100));
    }

    [Fact]
    public async Task DiscReport_NewReportsArePagedSearchedAndCountOnlyRealDiscrepancies()
    {
        // The ids are copied out of the setup context so the rest of the test can use them after
        // that context is disposed.
        long orgId, officeId, ownerId, otherId;
        long[] loc;
        using (var db = dbFactory())
        {
            var (org, office) = TrackerContextTests.AddOrganization(db);
            var owner = TrackerContextTests.NewUser(org, office, "owner");
            var other = TrackerContextTests.NewUser(org, office, "other");
            db.Users.AddRange(owner, other);
            // shelf, full container, empty container, inactive full container
            var locations = new[] { true, true, true, false }.Select((active, i) => new Location { Name = "L" + i, OfficeId = office.Id, Active = active, IsContainer = i > 0 }).ToList();
            db.Locations.AddRange(locations);
            db.SaveChangesNoHistory();
            (orgId, officeId, ownerId, otherId, loc) = (org.Id, office.Id, owner.Id, other.Id, locations.Select(l => l.Id).ToArray());
        }
        // Item 1 sits in the active full container loc[1] and item 2 in the inactive container
        // loc[3]; loc[2] stays empty.
        mongo.GetCollection<BsonDocument>("items").InsertMany(new[] { Item(1, orgId, orgId, loc[1]), Item(2, orgId, orgId, loc[3]) });
        // Three reports by the owner and one by the other user, all audited from the shelf loc[0].
        foreach (var (name, user) in new[] { ("Alpha", ownerId), ("Beta", ownerId), ("Gamma", ownerId), ("Delta", otherId) })
            await reports.CreateNewDiscrepancyReport(name, loc[0], user, officeId, orgId);
        long alphaId;
        using (var db = dbFactory())
        {
            // Hiding Gamma leaves Alpha and Beta as the owner's visible reports.
            db.DiscrepancyReportSummaries.Single(s => s.Name == "Gamma").IsHidden = true;
            alphaId = db.DiscrepancyReportSummaries.Single(s => s.Name == "Alpha").Id;
            // Five results go to Alpha: noError and notScanned on the shelf, containerNotScanned
            // on the full and on the empty container, and containerWrongLocation on the inactive
            // container.
            db.DiscrepancyReportResults.AddRange(new[] { ("noError", loc[0]), ("notScanned", loc[0]), ("containerNotScanned", loc[1]),
                ("containerNotScanned", loc[2]), ("containerWrongLocation", loc[3]) }
                .Select(r => new DiscrepancyReportResult("1", 1, 0, null, alphaId, "B", null, null, r.Item2, r.Item1)));
            db.SaveChangesNoHistory();
        }
        // Every call asks for page 1 with one row, so the first value is the total match count
        // while the array holds at most one summary; restrict defaults to true.
        Task<(int, DrSummaryViewModel[])> Page(string search, string orderBy, bool restrict = true) => reports.ReturnDetailedSummariesPaginated(orgId, officeId, ownerId,
            new DiscrepencyReportPageRequest { SearchString = search, OrderBy = orderBy, PageNumber = 1, ItemsPerPage = 1 }, restrict);

        // Restricted to the owner's visible reports, the count is 2, and ordering by NAME puts
        // Beta on the single-row page.
        var (count, page) = await Page(null, "NAME");
        Assert.Equal((2, "Beta"), (count, Assert.Single(page).Name));
        // Unrestricted, the other user's Delta joins Alpha and Beta for a count of 3 while hidden
        // Gamma stays out, and an unknown OrderBy column does not stop the query.
        Assert.Equal(3, (await Page(null, "nosuchcolumn", false)).Item1);
        // The id: prefix searches by report id instead of by name.
        var alpha = Assert.Single((await Page($"id:{alphaId}", null)).Item2);
        // Of Alpha's five seeded results, only two are counted in NumberOfDiscrepanciesFound.
        Assert.Equal(("Alpha", 2), (alpha.Name, alpha.NumberOfDiscrepanciesFound));
        // A plain search string matches names regardless of case: ALP finds Alpha.
        Assert.Equal("Alpha", Assert.Single((await Page("ALP", null)).Item2).Name);
    }

    [Fact]
    public async Task DiscReport_CountsLocationItemsFiltersLocationsAndFillsMissingCaseNumbers()
    {
        var items = mongo.GetCollection<BsonDocument>("items");
        // Items 1-3 are at location 10 with differing creating and custody orgs; item 4 is alone
        // at location 11.
        items.InsertMany(new[] { Item(1, 1, 1, 10), Item(2, 2, 1, 10), Item(3, 2, 2, 10), Item(4, 1, 1, 11) });
        // Case 100 exists in the cases collection; case 101 does not.
        mongo.GetCollection<BsonDocument>("cases").InsertOne(new BsonDocument { { "_id", 100L }, { "CaseNumber", "C-100" } });

        // Org 1 gets 2 at location 10: items 1 and 2 are both in org 1's custody, while item 3,
        // created and held by org 2, is left out.
        Assert.Equal(2, await reports.CountItemsInLocation(1, 10));
        // With the flag true, the filter keeps items inside the listed locations (1, 2, 3); false
        // inverts it to items outside them, here only item 4.
        Assert.Equal(new long[] { 1, 2, 3 }, items.Find(reports.CreateLocationFilter(new List<long> { 10 }, true)).ToList().Select(d => d["_id"].AsInt64));
        Assert.Equal(4, items.Find(reports.CreateLocationFilter(new List<long> { 10 }, false)).Single()["_id"].AsInt64);

        // The four errors cover a known case, an unknown case, case id 0 and a case number already
        // set.
        var errors = new[] { (100L, (string)null), (101L, null), (0L, null), (100L, "kept") }
            .Select(e => new DiscrepancyReportResult("1", 1, e.Item1, e.Item2, 1, "B", null, null, null, "notScanned")).ToList();
        // The results are written into the passed list; the assertion reads them back from errors.
        await reports.AddCaseNumbersToErrorsMissingThem(errors);
        // Case 100 gets C-100, unknown case 101 gets an empty string, case id 0 stays null and an
        // existing number is left as it was.
        Assert.Equal(new[] { "C-100", "", null, "kept" }, errors.Select(e => e.PrimaryCaseNumber));
    }

    [Fact]
    public async Task DiscReport_DetailedSummariesAreProjectedWithTheirNames()
    {
        using var db = dbFactory();
        var (org, office) = TrackerContextTests.AddOrganization(db);
        var ann = new User { FirstName = "Ann", LastName = "Lee", UserName = "alee", Email = "a@example.org", OrganizationId = org.Id, OfficeId = office.Id, Active = true };
        db.Users.Add(ann);
        var shelf = new Location { Name = "Shelf", OfficeId = office.Id, Active = true };
        db.Locations.Add(shelf);
        db.SaveChangesNoHistory();
        // The summary is saved hidden and with the shelf in AllLocations; the true flag passed
        // below still returns it.
        db.DiscrepancyReportSummaries.Add(new DiscrepancyReportSummary { Name = "Audit", AuditLocationId = shelf.Id, AllLocations = { shelf }, CreatedById = ann.Id,
            OfficeId = office.Id, OrganizationId = org.Id, IsHidden = true });
        db.SaveChangesNoHistory();

        var summary = Assert.Single(await reports.ReturnDetailedSummaries(org.Id, office.Id, ann.Id, true));

        // CreatedByName joins first and last name with no space, and the office and organization
        // names come from the rows AddOrganization creates.
        Assert.Equal(("Shelf", "AnnLee", "Org office", "Org", true), (summary.AuditLocationName, summary.CreatedByName, summary.OfficeName, summary.OrganizationName, summary.isHidden));
        // AllLocations is projected down to the bare location ids.
        Assert.Equal(new[] { shelf.Id }, summary.AllLocationIds);
    }

    [Fact]
    public async Task DiscReport_ItemFoundInMongoCarriesItsLowerCasedBarcodesAndDottedCaseId()
    {
        var guid = Guid.NewGuid();
        // Doc builds the fields the lookup reads, with CategoryId stored as an explicit null.
        BsonDocument Doc(long id) => new() { { "_id", id }, { "CreatingOrgId", 4L }, { "StatusId", 2L }, { "CategoryId", BsonNull.Value }, { "PrimaryCaseId", 9L } };
        var items = mongo.GetCollection<BsonDocument>("items");
        // Item 1 has a barcode array whose lower-cased ValueLC is what the lookup matches, and a
        // nested SequentialCaseId holding sections 5 and 2.
        items.InsertOne(Doc(1).AddRange(new BsonDocument { { "Barcodes", new BsonArray { new BsonDocument { { "Value", "AB" }, { "ValueLC", "ab" } } } },
            { "SequentialCaseId", new BsonDocument { { "Section", 5 }, { "Nested", new BsonDocument("Section", 2) } } } }));
        // Item 2 has no Barcodes array, only a single GUID stored as standard binary in Barcode.
        items.InsertOne(Doc(2).Add("Barcode", new BsonBinaryData(guid, GuidRepresentation.Standard)));

        // The text ab matches item 1 through ValueLC, and the GUID string finds item 2 through its
        // binary Barcode.
        var found = await reports.GetItemFromDb(new List<ManualInventoryItem>(), "ab", 4);
        var byGuid = await reports.GetItemFromDb(new List<ManualInventoryItem>(), guid.ToString(), 4);

        // The nested sections flatten to the dotted string 5.2, the null CategoryId stays null,
        // and PrimaryCaseNumber is left null.
        Assert.Equal((1L, 2L, null, 9L, "5.2", null), (found.Id, found.StatusId, found.CategoryId, found.PrimaryCaseId, found.SequentialCaseId, found.PrimaryCaseNumber));
        Assert.Equal(new[] { "ab" }, found.Barcodes);
        // Without a SequentialCaseId the item gets an empty string, and without a Barcodes array
        // it gets an empty list.
        Assert.Equal((2L, guid, ""), (byGuid.Id, byGuid.Barcode, byGuid.SequentialCaseId));
        Assert.Empty(byGuid.Barcodes);
        // The same barcode under org 5 finds nothing, because both items are created by org 4.
        Assert.Null(await reports.GetItemFromDb(new List<ManualInventoryItem>(), "ab", 5));
    }
}
