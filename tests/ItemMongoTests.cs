/*
 * Exercises ItemHelper and related item code against an in-memory Mongo, a SQLite tracker database
 * and, where indexing matters, an Elasticsearch endpoint started by the test. ItemMongoFixture
 * seeds the shared rows and one case, and wires a DataCache and the host AutoMapper to them. It
 * also offers builders for item documents, the index, hidden field settings and the organization's
 * history counter. Each test inserts item documents and calls one helper method. It then reads
 * back Mongo documents, history snapshots, the index or the counter. ScanningHelper adds the
 * permission and ACL rows that the list and barcode lookups depend on.
 */
using AutoMapper;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.Enums;
using Core.Helpers.FieldsSettings;
using Core.Helpers.General;
using Core.Helpers.Helpers;
using Core.Helpers.Mongo;
using Core.Helpers.Reporting;
using Core.Helpers.Transactions;
using Microsoft.Extensions.Logging.Abstractions;
using MongoDB.Bson;
using MongoDB.Driver;
using Stubs.Elasticsearch;
using Stubs.Mongo;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// Organizations A (item history counter at 100) and B with an office each, user Ann Lee of A,
/// locations Room 1 ⊃ Shelf A in A's office and Annex ⊃ Vault in its second office, case 1307 of A,
/// and the host's AutoMapper profile on a real DataCache. DataCache's memory cache is shared by the
/// whole process, so the rows get ids no other test uses.
/// </summary>
public abstract class ItemMongoFixture : SqliteTests
{
    /// <summary>
    /// Every NewItem document uses this case as its primary and only case. The fixture inserts the
    /// case into the cases collection with its note counter at zero.
    /// </summary>
    protected const long CaseId = 1307;
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own Mongo factory.
    /// </summary>
    protected readonly InMemoryMongoFactory mongo = new();
    protected readonly DataCache dataCache;
    protected readonly IMapper mapper;
    protected readonly OrganizationFieldsSettingsHelper fieldsSettings;
    /// <summary>
    /// officeA and officeB belong to orgA and orgB. shelfA lies in officeA. vault lies in office
    /// 1313, A's second office, which NewItem never uses.
    /// </summary>
    protected readonly long orgA = 1301, orgB = 1302, officeA = 1311, officeB = 1312, userId = 1321, shelfA = 1332, vault = 1334;

    /// <summary>
    /// Seeds the SQL rows and the case document first. The mapper is built last because its
    /// converters take the data cache.
    /// </summary>
    protected ItemMongoFixture()
    {
        using (var db = dbFactory())
        {
            // A's counter starts at 100, so its first history snapshot is numbered 100 and the
            // counter then reads 101, as the history tests assert.
            db.Organizations.AddRange(new Organization { Id = orgA, Name = "A", Active = true, NextOrgItemHistoryId = 100 }, new Organization { Id = orgB, Name = "B", Active = true });
            db.Offices.AddRange(new Office { Id = officeA, Name = "A office", OrganizationId = orgA, Active = true },
                new Office { Id = officeB, Name = "B office", OrganizationId = orgB, Active = true }, new Office { Id = 1313, Name = "A2", OrganizationId = orgA, Active = true });
            db.Users.Add(new User { Id = userId, FirstName = "Ann", LastName = "Lee", UserName = "ann", Email = "ann@example.org", OrganizationId = orgA, OfficeId = officeA, Active = true });
            db.Locations.AddRange(new Location { Id = 1331, Name = "Room 1", OfficeId = officeA, Active = true }, new Location { Id = shelfA, Name = "Shelf A", OfficeId = officeA, Active = true, ParentId = 1331 },
                new Location { Id = 1333, Name = "Annex", OfficeId = 1313, Active = true }, new Location { Id = vault, Name = "Vault", OfficeId = 1313, Active = true, ParentId = 1333 });
            // Items refer to statuses and the category by the ids the database assigns, so the
            // insertion order matters: the checked-out scan test uses StatusId 2.
            db.Statuses.AddRange(new ItemStatus { Name = "Checked In" }, new ItemStatus { Name = "Checked Out" }, new ItemStatus { Name = "Disposed" });
            db.Categories.Add(new Category { Name = "Weapon" });
            db.SaveChangesNoHistory();
        }
        // ItemsNotesAmount starts at 0, so adding one note can be checked as a count of 1.
        mongo.GetCollection<BsonDocument>("cases").InsertOne(new BsonDocument
        {
            { "_id", CaseId }, { "OrganizationId", orgA }, { "CaseNumber", "C-7" }, { "OffenseTypeId", 1L }, { "OffenseType", "Theft" }, { "ItemsNotesAmount", 0 }
        });
        fieldsSettings = new OrganizationFieldsSettingsHelper(dbFactory);
        dataCache = HostDataCache(dbFactory, mongo);
        mapper = HostMapper(dbFactory, mongo, dataCache);
    }

    /// <summary>
    /// Builds the DataCache with the single-server memory cache strategy and no logging.
    /// EsHelperTests builds its helper with it as well.
    /// </summary>
    internal static DataCache HostDataCache(Func<TrackerContext> dbFactory, IMongoFactory mongo) =>
        new(dbFactory, mongo, new JsonConverter(dbFactory), new SingleServerMemoryCacheStrategy(), NullLogger<DataCache>.Instance);

    /// <summary>The host's AutoMapper: the profile, with the item converters joined to the given database, Mongo and data cache.</summary>
    internal static IMapper HostMapper(Func<TrackerContext> dbFactory, IMongoFactory mongo, IDataCache dataCache)
    {
        // All three converters share this one person handler and one history helper over the given
        // Mongo.
        var (people, histories) = (new MongoPersonHandler(mongo, new OrganizationFieldsSettingsHelper(dbFactory)), new ItemHistoryHelper(mongo));
        var forms = new FormListConverter(new ReportCustomFormFieldHelper(dataCache, new DateTimeHelper()), dataCache);
        // The factory builds the three converter types with this database, Mongo and cache, and
        // returns null for any other type.
        return AutomapperTests.Mapper((host, type) =>
            type == typeof(ItemViewModelConverterBase) ? new ItemViewModelConverterBase(host, dataCache, people, histories, dbFactory)
            : type == typeof(ItemHistoryConverter) ? new ItemHistoryConverter(host, dataCache, people, histories, dbFactory)
            : type == typeof(ItemCaseViewModelListConverter) ? new ItemCaseViewModelListConverter(dbFactory, host, new PropUtils(), forms) : null);
    }

    protected IMongoCollection<BsonDocument> Items => mongo.GetCollection<BsonDocument>("items");
    /// <summary>
    /// History methods write their snapshots here, and each snapshot holds a copy of the item under
    /// "Item".
    /// </summary>
    protected IMongoCollection<BsonDocument> History => mongo.GetCollection<BsonDocument>("itemHistory");

    /// <summary>
    /// Builds an item created by creatingOrgId. Its current office is officeA for orgA and officeB
    /// for any other organization. Its description is "Knife " plus the id, and its SequentialOrgId
    /// equals its id. Its Version is "v1", and it gets a fresh Guid barcode. The sequential case id
    /// defaults to the id as text and is stored as a nested section document.
    /// </summary>
    protected BsonDocument NewItem(long id, long creatingOrgId, long? custodyOrgId = null, string sequentialCaseId = null) => new()
    {
        { "_id", id }, { "Barcode", new BsonBinaryData(Guid.NewGuid(), GuidRepresentation.Standard) }, { "Description", "Knife " + id },
        { "CurrentOfficeId", creatingOrgId == orgA ? officeA : officeB }, { "CreatingOrgId", creatingOrgId }, { "CustodyOrgId", (BsonValue)custodyOrgId ?? BsonNull.Value },
        { "DateCreated", DateTime.UtcNow }, { "SequentialOrgId", id }, { "Active", true }, { "LocationId", BsonNull.Value }, { "PrimaryCaseId", CaseId },
        { "SequentialCaseId", (sequentialCaseId ?? id.ToString()).ToNestedSection().ToBsonDocument() }, { "StatusId", 1L }, { "CategoryId", 1L },
        { "CustodianId", BsonNull.Value }, { "SubmittedById", userId }, { "ParentItemId", BsonNull.Value }, { "ParentItemDescription", BsonNull.Value },
        { "ParentSequentialOrgId", BsonNull.Value }, { "ChildItems", new BsonArray() }, { "ChildItemsAmount", 0 }, { "Cases", new BsonArray { CaseId } },
        { "Notes", new BsonArray() }, { "NotesAmount", 0 }, { "Version", "v1" }
    };

    /// <summary>
    /// The Elasticsearch stand-in holding the item documents that the jobs update.
    /// </summary>
    protected async Task<ElasticsearchStandIn> StartEs(params long[] itemIds)
    {
        // Callers dispose the returned endpoint with using. The people index is created first, and
        // each given id gets a document with only Id set, which the test then reads back after the
        // helper has written to it.
        var es = new ElasticsearchStandIn().Start();
        es.CreateIndex("people", StandInElasticSearchConfig.PeopleIndexBody);
        var items = new EsUpdateHelper<ItemViewModelES>(new StandInElasticSearchConfig(es.Uri), mapper);
        foreach (var id in itemIds)
            await items.AddDocAsync(new ItemViewModelES { Id = id });
        return es;
    }

    protected MongoItemHandler ItemHandler() => new(mongo, mapper, dbFactory, dataCache, fieldsSettings);

    /// <summary>
    /// Saves a Hidden mapping for a new field with this entity type and name under the
    /// organization. Reads that apply field settings then drop the field for that organization, as
    /// GetItemBson shows.
    /// </summary>
    protected void Hide(long orgId, FieldEntityType entityType, string name)
    {
        using var db = dbFactory();
        db.OrganizationFieldsMappings.Add(new OrganizationFieldsMapping
        {
            OrgId = orgId, RecordType = FieldRecordType.Hidden, OrganizationField = new OrganizationField { EntityType = entityType, Name = name }
        });
        db.SaveChangesNoHistory();
    }

    /// <summary>
    /// Tests that never read the index leave es null.
    /// </summary>
    protected ItemHelper NewItemHelper(ElasticsearchStandIn es = null) => TaskHelpers.Items(dbFactory, mongo, mapper, dataCache, es);

    /// <summary>
    /// Opens a new context for each call, so the value includes increments that helper calls have
    /// saved.
    /// </summary>
    protected long Counter(long orgId)
    {
        using var db = dbFactory();
        return db.Organizations.Single(o => o.Id == orgId).NextOrgItemHistoryId;
    }
}

public class ItemMongoTests : ItemMongoFixture
{
    [Fact]
    public async Task ItemTags_UpdateGoesToMongoAndTheElasticsearchIndex()
    {
        using var es = await StartEs();
        var index = new EsUpdateHelper<ItemViewModelES>(new StandInElasticSearchConfig(es.Uri), mapper);
        // The Mongo item has only its id and a tag count of zero. The index document has a
        // description, which must survive the tag update.
        Items.InsertOne(new BsonDocument { { "_id", 7L }, { "TagsAmount", 0 } });
        await index.AddDocAsync(new ItemViewModelES { Id = 7, Description = "Knife" });
        // TagUsedBy 1 in the BSON is read back as TagUsedBy.Organization.
        var tag = new BsonDocument { { "tagModelId", 3L }, { "Name", "Urgent" }, { "Color", "red" }, { "TagUsedBy", 1 }, { "Active", true } };

        // Only the id, the tags and the count are passed. The tags must reach the index document
        // and the count must reach Mongo.
        await NewItemHelper(es).UpdateItemTagsForESandMongo(new BsonDocument { { "_id", 7L }, { "Tags", new BsonArray { tag } }, { "TagsAmount", 1 } });

        var stored = (await index.GetESClient().GetAsync<ItemViewModelES>(7)).Source;
        Assert.Equal((3L, "Urgent", "red", TagUsedBy.Organization, true, 1, "Knife"),
            (stored.Tags.Single().tagModelId, stored.Tags[0].Name, stored.Tags[0].Color, stored.Tags[0].TagUsedBy, stored.Tags[0].Active, stored.TagsAmount, stored.Description));
        Assert.Equal(1, Items.Find(Builders<BsonDocument>.Filter.Eq("_id", 7L)).Single()["TagsAmount"].AsInt32);
    }

    [Fact]
    public async Task UpdateItemWithHistoryMongo_ReplacesOnTheVersionAndWritesOneNumberedSnapshot()
    {
        var item = NewItem(1, orgA);
        item["LocationId"] = shelfA;
        // A deep clone is stored, so changing the description afterwards changes only the copy
        // that is passed to the update.
        Items.InsertOne(item.DeepClone().AsBsonDocument);
        var helper = NewItemHelper();
        item["Description"] = "Red knife";

        // The stored Version matches "v1", so the item is replaced, gets a new Version and yields
        // one snapshot. That snapshot is numbered 100 from A's counter, and its location path is
        // built from shelfA's parent chain.
        Assert.Equal(1, await helper.UpdateItemWithHistoryMongo(item, orgA, userId, "v1"));
        Assert.NotEqual("v1", Items.Find(FilterDefinition<BsonDocument>.Empty).Single()["Version"].AsString);
        var history = History.Find(FilterDefinition<BsonDocument>.Empty).Single();
        Assert.Equal((2, "Ann Lee", 100L), (history["HistoryType"].AsInt32, history["HistoryUserName"].AsString, history["SeqOrgItemHistoryId"].AsInt64));
        Assert.Equal(("Red knife", "Room 1/Shelf A"), (history["Item"]["Description"].AsString, history["Item"]["LocationFullPath"].AsString));
        Assert.Equal(101, Counter(orgA));

        // The stored Version no longer equals "v1", so the repeated call returns 0 and writes no
        // second snapshot.
        Assert.Equal(0, await helper.UpdateItemWithHistoryMongo(item, orgA, userId, "v1"));
        Assert.Equal(1, History.CountDocuments(FilterDefinition<BsonDocument>.Empty));

        // The history entry leads back to the item as it is stored now.
        Assert.Equal((1L, "Red knife"), (await helper.GetItemByUpdateHistoryNumber(100, orgA, officeA, userId, true)) is { } vm ? (vm.Id, vm.Description) : default);
        // A history number that was never written yields null.
        Assert.Null(await helper.GetItemByUpdateHistoryNumber(999, orgA, officeA, userId, true));
    }

    [Fact]
    public async Task UpdateItemAndAddHistoryMongoNoVersionCheck_OnlyTheItemsOrganizationsReplaceIt()
    {
        var item = NewItem(2, orgB);
        Items.InsertOne(item.DeepClone().AsBsonDocument);
        var helper = NewItemHelper();

        // Item 2 was created by B and has no custody organization, so A's call replaces nothing
        // and writes no history, while B's call does both.
        Assert.Equal(0, await helper.UpdateItemAndAddHistoryMongoNoVersionCheck(item, userId, orgA));
        Assert.Equal(0, History.CountDocuments(FilterDefinition<BsonDocument>.Empty));
        Assert.Equal(1, await helper.UpdateItemAndAddHistoryMongoNoVersionCheck(item, userId, orgB));
        Assert.Equal(1, History.CountDocuments(FilterDefinition<BsonDocument>.Empty));
    }

    [Fact]
    public async Task SetDispoAuthAction_RecordsTheActionOnTheFullDocumentAndItsSnapshot()
    {
        using var es = await StartEs(1);
        long taskId;
        using (var db = dbFactory())
        {
            // Three actions are added so that ActionId 3 refers to the third.
            db.DispositionAuthorizationActions.AddRange(Enumerable.Range(1, 3).Select(i => new DispositionAuthorizationAction { Name = "Action " + i, Active = true }));
            var task = new Tsk { Title = "Review", OrganizationId = orgA, OfficeId = officeA, TaskType = new TaskType { Name = "Disposition", OrganizationId = orgA } };
            db.Tsks.Add(task);
            db.SaveChangesNoHistory();
            taskId = task.Id;
        }
        // Make is hidden for A, yet the snapshot must still hold it, so the action has to be
        // recorded on the full stored document rather than on a field-filtered view.
        Hide(orgA, FieldEntityType.Item, "Make");
        var item = NewItem(1, orgA);
        item["Make"] = "Acme";
        Items.InsertOne(item);
        var helper = NewItemHelper(es);
        var notes = new List<long>();

        // The callback receives the found item document, and recording its id shows the callback
        // ran once, for item 1.
        var error = await helper.SetDispoAuthAction(new DispoAuthItemActionsView { ItemId = 1, ActionId = 3, TaskId = taskId }, orgA, officeA, userId, true,
            (actions, _, _, _, found) => { notes.Add(found["_id"].AsInt64); return Task.CompletedTask; });

        Assert.Null(error);
        Assert.Equal(new List<long> { 1 }, notes);
        var snapshot = History.Find(FilterDefinition<BsonDocument>.Empty).Single()["Item"];
        Assert.Equal(("Acme", 3L), (snapshot["Make"].AsString, snapshot["DispositionAuthorizationActionId"].AsInt64));
        // With an unknown task id and a null callback, the call must still return the text "Task
        // not found".
        Assert.Equal("Task not found", await helper.SetDispoAuthAction(new DispoAuthItemActionsView { ItemId = 1, ActionId = 3, TaskId = taskId + 1 }, orgA, officeA, userId, true, null));
    }

    [Fact]
    public async Task SetPendingDispoAuthApproval_NamesMissingItemsElseMarksEveryItemPending()
    {
        using var es = await StartEs(5);
        // Item 5 was created by B but is in A's custody.
        Items.InsertMany(new[] { NewItem(1, orgA), NewItem(5, orgB, custodyOrgId: orgA) });
        var helper = NewItemHelper(es);
        // Returns null when the status field is absent from the document.
        long? Status(long id) => Items.Find(Builders<BsonDocument>.Filter.Eq("_id", id)).Single().GetValue("DispositionAuthorizationStatusId", BsonNull.Value).AsNullableInt64;

        // One missing id fails the whole call. The message names id 9, and item 1, which exists,
        // is left without a status.
        Assert.Equal("Items with ids 9 not found", await helper.SetPendingDispoAuthApproval(new List<long> { 1, 9 }, orgA));
        Assert.Null(Status(1));
        // Custody lets A update B's item 5, so the call returns null and stores status id 8.
        Assert.Null(await helper.SetPendingDispoAuthApproval(new List<long> { 5 }, orgA));
        Assert.Equal(8, Status(5));
    }

    [Fact]
    public async Task UpdateChildParentRelationships_LinksTheChildToTheItemOneSectionUpAndATopLevelItemToNone()
    {
        using var es = await StartEs(1, 2);
        // The child's sequential case id 1.1, with its last section removed, gives 1, which is the
        // parent's id.
        Items.InsertMany(new[] { NewItem(1, orgA, sequentialCaseId: "1"), NewItem(2, orgA, sequentialCaseId: "1.1") });
        var helper = NewItemHelper(es);

        // Item 1 is top level and gets no parent. Item 2 is linked to item 1.
        await helper.UpdateChildParentRelationships(await ItemHandler().GetItemVm(1, orgA, false));
        await helper.UpdateChildParentRelationships(await ItemHandler().GetItemVm(2, orgA, false));

        var byId = Items.Find(FilterDefinition<BsonDocument>.Empty).ToList().ToDictionary(i => i["_id"].AsInt64);
        Assert.Equal((BsonNull.Value, 1L), (byId[1]["ParentItemId"], byId[2]["ParentItemId"].AsInt64));
        // The parent's ChildItems lists the child, and its count becomes 1.
        Assert.Equal((1, 2L), (byId[1]["ChildItemsAmount"].AsInt32, byId[1]["ChildItems"][0]["_id"].ToInt64()));
        var index = new EsUpdateHelper<ItemViewModelES>(new StandInElasticSearchConfig(es.Uri), mapper).GetESClient();
        var (parentDoc, childDoc) = ((await index.GetAsync<ItemViewModelES>(1)).Source, (await index.GetAsync<ItemViewModelES>(2)).Source);
        // The index shows the same link: the child document names its parent, the parent's
        // creating organization and the parent's description, and the parent document has no
        // parent description.
        Assert.Equal((null, 1L, orgA, "Knife 1"), (parentDoc.ParentItemDescription, childDoc.ParentItemId, childDoc.ParentCreatingOrgId, childDoc.ParentItemDescription));
    }

    [Fact]
    public async Task GetChildItemSequentialCaseId_NumbersTheFirstChildOne()
    {
        Items.InsertOne(NewItem(1, orgA, sequentialCaseId: "4"));

        // The parent's section is 4 and it has no children yet, so its first child becomes 4.1.
        Assert.Equal("4.1", await NewItemHelper().GetChildItemSequentialCaseId(new ItemViewModel { ParentItemId = 1 }));
    }

    [Theory]
    [InlineData("4.12", true)]
    [InlineData("4.0", false)]
    [InlineData("4.a", false)]
    public void IsSequentialCaseIdInRange_EverySectionMustBeANumberInRange(string caseId, bool valid)
    {
        // Every section must be a number in range: 4.12 passes, 4.0 fails on the 0, and 4.a fails
        // because a is not a number.
        Assert.Equal(valid, NewItemHelper().IsSequentialCaseIdInRange(caseId));
    }

    [Fact]
    public async Task GetFullLocation_StopsAtAParentThatIsNotLoaded()
    {
        var helper = NewItemHelper();
        // The full path joins names from the top ancestor down to the location, separated by
        // slashes.
        Assert.Equal("Room 1/Shelf A", helper.GetFullLocation(shelfA, orgA));
        // Shelf A now points at parent 1339, which no loaded location has, so the walk must stop
        // there and return only its own name.
        helper.UpdateLocationsList(new Location { Id = shelfA, Name = "Shelf A", OfficeId = officeA, ParentId = 1339 });

        // The call runs on the thread pool with a ten-second limit, so a walk that never ends
        // fails the test instead of hanging it.
        Assert.Equal("Shelf A", await Task.Run(() => helper.GetFullLocation(shelfA, orgA)).WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void ItemHistoryConverter_NamesThePeopleInTheirOrderAndCountsTheHistory()
    {
        var guids = new[] { Guid.NewGuid(), Guid.NewGuid() };
        // Person 12 has only a business name, which is used as its name. Person 11 belongs to B
        // yet is still named.
        mongo.GetCollection<BsonDocument>("people").InsertMany(new[]
        {
            new BsonDocument { { "_id", 11L }, { "Name", "Bo Stone" }, { "OrganizationId", orgB }, { "Guid", new BsonBinaryData(guids[1], GuidRepresentation.Standard) } },
            new BsonDocument { { "_id", 12L }, { "BusinessName", "Acme Ltd" }, { "OrganizationId", orgA }, { "Guid", new BsonBinaryData(guids[0], GuidRepresentation.Standard) } }
        });
        var item = NewItem(1, orgA);
        // PeopleIds lists 12 before 11, the reverse of insertion order, so names and Guids must
        // follow this list.
        item["PeopleIds"] = new BsonArray { 12L, 11L };
        // Two history entries refer to item 1, giving a count of 2.
        History.InsertMany(new[] { new BsonDocument("Item", new BsonDocument("_id", 1L)), new BsonDocument("Item", new BsonDocument("_id", 1L)) });

        // Mapping the raw document runs the ItemHistoryConverter set up in HostMapper, which looks
        // up people and history entries in Mongo.
        var history = mapper.Map<ItemHistory>(item);

        Assert.Equal(new List<string> { "Acme Ltd", "Bo Stone" }, history.PeopleNames);
        Assert.Equal(guids, history.PeopleGuids);
        Assert.Equal(2, history.HistoriesAmount);
    }

    [Fact]
    public async Task AddNoteToItem_PushesTheNoteCountsItOnTheItemAndItsCasesAndWritesHistory()
    {
        Items.InsertOne(NewItem(1, orgA));
        var (notes, cases) = (new List<(long, long)>(), new List<long>());

        // The note callback receives the item id and the note id, and the case callback receives
        // each of the item's cases. Index updates are off and history is on.
        await NewItemHelper().AddNoteToItem(1, 55, orgA, userId, (i, n) => notes.Add((i, n)), cases.Add, null, doUpdateES: false, doAddHistory: true);

        var item = Items.Find(FilterDefinition<BsonDocument>.Empty).Single();
        Assert.Equal((new BsonArray { 55L }, 1), (item["Notes"].AsBsonArray, item["NotesAmount"].AsInt32));
        Assert.Equal(new BsonArray { 55L }, History.Find(FilterDefinition<BsonDocument>.Empty).Single()["Item"]["Notes"]);
        // The case's note counter rises from 0 to 1.
        Assert.Equal(1, mongo.GetCollection<BsonDocument>("cases").Find(FilterDefinition<BsonDocument>.Empty).Single()["ItemsNotesAmount"].AsInt32);
        Assert.Equal((1L, 55L), Assert.Single(notes));
        Assert.Equal(CaseId, Assert.Single(cases));
    }

    [Fact]
    public async Task GetItemBson_AdmitsCustodyOrganizationsAndLeavesOutTheirHiddenFields()
    {
        Hide(orgA, FieldEntityType.Item, "Make");
        // Item 1 belongs to B, but A holds custody, so A can read it. Item 3 was created by
        // organization 999, which has no link to A.
        var item = NewItem(1, orgB, custodyOrgId: orgA);
        item["Make"] = "Acme";
        Items.InsertMany(new[] { item, NewItem(3, 999) });
        var helper = NewItemHelper();

        // With field settings applied, A's hidden Make is dropped. With applyFieldsSettingsRules
        // false it is kept, and the view model leaves Make null.
        Assert.False((await helper.GetItemBson(1, orgA, officeA, userId, true)).Contains("Make"));
        Assert.Equal("Acme", (await helper.GetItemBson(1, orgA, officeA, userId, true, applyFieldsSettingsRules: false))["Make"].AsString);
        Assert.Null((await helper.GetItemViewModel(1, orgA, officeA, userId, true)).Make);
        // A cannot read item 3, so the call yields null.
        Assert.Null(await helper.GetItemBson(3, orgA, officeA, userId, true));
    }

    [Fact]
    public async Task GetItemsStatusIdsList_GivesEachStatusOfTheOrganizationsOwnItemsOnce()
    {
        var items = new[] { NewItem(1, orgA), NewItem(2, orgA), NewItem(3, orgB), NewItem(4, orgA) };
        (items[1]["StatusId"], items[2]["StatusId"]) = (2L, 3L);
        // Item 2 has status 2, and item 3, which belongs to B, has status 3.
        Items.InsertMany(items);

        // Items 1 and 4 share status 1 and item 3 is B's, so A gets 1 and 2 once each. Order makes
        // the comparison independent of the returned order.
        Assert.Equal(new List<long> { 1, 2 }, (await NewItemHelper().GetItemsStatusIdsList(new long[] { 1, 2, 3, 4 }, orgA)).Order());
    }

    [Fact]
    public async Task RejectDispoAuth_SetsNotApprovedOnTheStoredItemAndItsViewModel()
    {
        using var es = await StartEs(1);
        Items.InsertOne(NewItem(1, orgA));
        var helper = NewItemHelper(es);

        // The returned view model and the stored item both carry status id 10, and an unknown item
        // id yields null.
        Assert.Equal(10, (await helper.RejectDispoAuth(1, orgA)).DispositionAuthorizationStatusId);
        Assert.Equal(10, Items.Find(FilterDefinition<BsonDocument>.Empty).Single()["DispositionAuthorizationStatusId"].AsInt64);
        Assert.Null(await helper.RejectDispoAuth(99, orgA));
    }

    [Fact]
    public async Task SetItemHistory_WritesOneNumberedSnapshotPerItemWithoutTheFormsDeletedFields()
    {
        long formId;
        using (var db = dbFactory())
        {
            db.ModelTypeModels.Add(new ModelTypeModel { Id = 1, Name = "Items" });
            // The schema marks 'gone' as deleted, so it must be stripped from the form data copied
            // into snapshots.
            var form = new Form { Name = "f", OrganizationId = orgA, ModelTypeId = 1, Schema = """{"fields":[{"name":"a","type":"text"},{"name":"gone","type":"text","isDeleted":true}]}""" };
            db.Forms.Add(form);
            db.SaveChangesNoHistory();
            formId = form.Id;
        }
        var data = new BsonDocument { { "a", "x" }, { "gone", "y" } };
        var items = new[] { NewItem(1, orgA), NewItem(2, orgA), NewItem(4, orgB) };
        items[0]["FormData"] = new BsonArray { new BsonDocument { { "FormId", formId }, { "Data", data.DeepClone() } } };
        // Item 2 stores its form data as a JSON string rather than a document, and both shapes
        // must come out cleaned.
        items[1]["FormData"] = new BsonArray { new BsonDocument { { "FormId", formId }, { "Data", data.ToJson() } } };
        (items[2]["FormData"], items[2]["SharedOrgIds"]) = (new BsonArray(), new BsonArray { orgB, orgA });
        Items.InsertMany(items);
        // Takes a factory for new item helpers, plus the mapper, an item handler and a form
        // helper.
        var helper = new ItemTransactionUpdateHelper(() => NewItemHelper(), mapper, ItemHandler(), new FormHelper(dbFactory, new JsonConverter(dbFactory)));

        // Items 1 and 2 get snapshots numbered 100 and 101, and the counter ends at 102. B's item
        // 4 gets no snapshot on this call.
        Assert.Null(await helper.SetItemHistory(new List<long> { 1, 2, 4 }, orgA, officeA, userId, true, false, false));

        var history = History.Find(FilterDefinition<BsonDocument>.Empty).ToList().OrderBy(h => h["SeqOrgItemHistoryId"].AsInt64).ToList();
        Assert.Equal(new[] { 100L, 101L }, history.Select(h => h["SeqOrgItemHistoryId"].AsInt64));
        // String data is parsed so that both items can be compared as documents.
        var cleaned = history.Select(h => h["Item"]["FormData"][0]["Data"]).Select(d => d.IsString ? BsonDocument.Parse(d.AsString) : d.AsBsonDocument);
        Assert.All(cleaned, d => Assert.Equal(new BsonDocument("a", "x"), d));
        Assert.Equal(102, Counter(orgA));
        // With includeSharedItems set, item 4, whose SharedOrgIds lists A, gets a third snapshot.
        await helper.SetItemHistory(new List<long> { 4 }, orgA, officeA, userId, true, includeSharedItems: true, returnItems: false);
        Assert.Equal(3, History.CountDocuments(FilterDefinition<BsonDocument>.Empty));
    }

    /// <summary>
    /// The host's ItemHelper for a scan, Ann holding List access, or the given one, to the items of A's office only.
    /// </summary>
    private ItemHelper ScanningHelper(AccessType access = AccessType.List)
    {
        // Gives a new group of A the chosen access to items and links the user to officeA through
        // that group. The rows are saved in two steps because the permission and ACL rows need the
        // group's generated id.
        using (var db = dbFactory())
        {
            var group = new Group { OrganizationId = orgA };
            // The model type and access type rows take ids equal to the enum values that the ACL
            // row refers to.
            db.AddRange(new ModelTypeModel { Id = (long)ModelType.Items }, new AccessTypeModel { Id = (long)access }, group);
            db.SaveChangesNoHistory();
            db.AddRange(new UserOfficePermission { UserId = userId, OfficeId = officeA, GroupId = group.Id },
                ACLOrganizations.Build(orgA, group.Id, (long)ModelType.Items, (long)access, true));
            db.SaveChangesNoHistory();
        }
        return NewItemHelper();
    }

    [Fact]
    public async Task GetItemsBsonList_AnIfOwnerUserGetsOnlyTheItemsTheySubmitted()
    {
        var helper = ScanningHelper(AccessType.IfOwner);
        var othersItem = NewItem(2, orgA);
        othersItem["SubmittedById"] = userId + 1;
        Items.InsertMany(new[] { NewItem(1, orgA), othersItem });

        // With the last argument false, only item 1, which the user submitted, comes back. With
        // true, both items come back.
        Assert.Equal(new[] { 1L }, (await helper.GetItemsBsonList(new long[] { 1, 2 }, orgA, officeA, userId, false)).Select(i => i["_id"].AsInt64));
        Assert.Equal(2, (await helper.GetItemsBsonList(new long[] { 1, 2 }, orgA, officeA, userId, true)).Count);
    }

    [Fact]
    public async Task GetItemsByBarcodeParam_ACheckedOutItemLastStoredInAnotherOfficeNamesThatPlace()
    {
        var helper = ScanningHelper();
        var item = NewItem(1, orgA);
        (item["StatusId"], item["LastLocationId"]) = (2L, vault);
        Items.InsertOne(item);

        var result = await helper.GetItemsByBarcodeParam(null, orgA, officeA, userId, false);

        Assert.False(result.Success);
        // The message joins the description, the org sequence number and the last location's full
        // path, then asks for confirmation.
        Assert.Equal("Knife 1 - orgNumber 1 is checked out from Annex/Vault. Do you want to continue?", result.ErrorMessage);
    }

    [Fact]
    public async Task GetItemsByBarcodeParam_AnItemOnlyInAnOfficeTheUserCannotListIsNamedWithThatOffice()
    {
        var helper = ScanningHelper();
        var item = NewItem(1, orgA);
        // The item sits in office 1313, where the user holds no list permission, so it is reported
        // by that office's name and no items are returned.
        item["CurrentOfficeId"] = 1313L;
        Items.InsertOne(item);

        var result = await helper.GetItemsByBarcodeParam(null, orgA, officeA, userId, false);

        Assert.Equal((false, "Knife 1 is available in A2.", 0), (result.Success, result.ErrorMessage, result.Items.Count));
    }

    [Fact]
    public async Task GetItemsByBarcodeParam_TheItemsGuidOrExtraBarcodeFindsThatItemOnly()
    {
        var helper = ScanningHelper();
        var item = NewItem(1, orgA);
        // The extra barcode also carries a lower-cased copy of its value in ValueLC.
        item["Barcodes"] = new BsonArray { new BsonDocument { { "Value", "EXT-100" }, { "ValueLC", "ext-100" } } };
        Items.InsertMany(new[] { item, NewItem(2, orgA) });

        // Searching by the Guid barcode text and by the extra barcode value each return item 1
        // alone, even though item 2 also exists.
        foreach (var barcode in new[] { item["Barcode"].AsGuid.ToString(), "EXT-100" })
            Assert.Equal(1L, Assert.Single((await helper.GetItemsByBarcodeParam(barcode, orgA, officeA, userId, false)).Items).Id);
    }

    [Fact]
    public async Task GetOneItemsTypeAhead_MapsTheOwnersExactMatchInFull()
    {
        var item = NewItem(1, orgA);
        var tag = new BsonDocument { { "tagModelId", 4L }, { "Name", "Urgent" } };
        (item["DescriptionLC"], item["PeopleIds"], item["Tags"]) = ("knife 1", new BsonArray { 1351L }, new BsonArray { tag, tag.DeepClone() });
        (item["Barcodes"], item["ChildItems"]) = (new BsonArray { new BsonDocument { { "Value", "B1" }, { "ValueLC", "b1" } } },
            new BsonArray { new BsonDocument { { "_id", 2L }, { "Description", "Blade" } } });
        Items.InsertOne(item);
        // The person has both a name and a business name, and the business name is the one
        // returned.
        mongo.GetCollection<BsonDocument>("people").InsertOne(new BsonDocument
        {
            { "_id", 1351L }, { "Name", "Bo" }, { "BusinessName", "Acme Ltd" }, { "OrganizationId", orgA }, { "Guid", new BsonBinaryData(Guid.NewGuid(), GuidRepresentation.Standard) }
        });
        History.InsertOne(new BsonDocument("Item", new BsonDocument("_id", 1L)));

        var found = await NewItemHelper().GetOneItemsTypeAhead("KNIFE 1", officeA, userId, true);

        // The category names are cached for the whole process, from whichever test's database asked first.
        Assert.Equal((1L, dataCache.GetCategory(1), "B1", 2L, "Urgent"), (found.Id, found.Category, Assert.Single(found.Barcodes).Value, Assert.Single(found.ChildItems).Id, Assert.Single(found.Tags).Name));
        Assert.Equal(("Acme Ltd", 1), (Assert.Single(found.PeopleNames), found.HistoriesAmount));
        // The partial text "knife" with the last argument false returns an empty result with Id 0.
        // A different user id also gets Id 0, even with the last argument true.
        Assert.Equal(0, (await NewItemHelper().GetOneItemsTypeAhead("knife", officeA, userId, false)).Id);
        Assert.Equal(0, (await NewItemHelper().GetOneItemsTypeAhead("knife 1", officeA, userId + 1, true)).Id);
    }
}
