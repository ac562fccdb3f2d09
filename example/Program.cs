// The host's part, and no more: the real helpers joined as the web API joins them, on the stand-ins
// of stubs/ (SQLite for SQL Server, in-memory MongoDB, the Elasticsearch HTTP stand-in, a local
// folder for blob storage). Two items are checked in, one is moved, and the results are printed.
using AutoMapper;
using Core.Db.ElasticSearch;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.Enums;
using Core.Helpers.FieldsSettings;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Helpers;
using Core.Helpers.Locations;
using Core.Helpers.Media;
using Core.Helpers.Mongo;
using Core.Helpers.Notes;
using Core.Helpers.Permissions;
using Core.Helpers.Reporting;
using Core.Helpers.Tasks;
using Core.Helpers.Transactions;
using Core.Helpers.Translations;
using Core.Helpers.Users;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging.Abstractions;
using MongoDB.Bson;
using MongoDB.Driver;
using Stubs.Elasticsearch;
using Stubs.Files;
using Stubs.Mongo;
using Stubs.Sqlite;

// An in-memory SQLite database lives only while a connection to it stays open, so this connection
// is opened once and kept for the whole run, and the contexts from the factory work on it.
using var connection = new SqliteConnection("DataSource=:memory:");
connection.Open();
var dbFactory = SqliteTrackerContext.Factory(connection);
// Items, cases and people are MongoDB documents held in memory for this run.
var mongo = new InMemoryMongoFactory();
// The search server started here is disposed at the end of the program through the using
// declaration.
using var es = new ElasticsearchStandIn().Start();
var esConfig = new StandInElasticSearchConfig(es.Uri);
// Operations create the people index with its soundex analyzer before the helpers start.
es.CreateIndex("people", StandInElasticSearchConfig.PeopleIndexBody);
// Media written during the transactions goes to a folder under the system temp directory, which
// nothing here deletes.
var storage = new LocalMediaStorageFileHelper(Path.Combine(Path.GetTempPath(), "backend-example-media"));

// Seed: one organization, office, admin user, Room 1 > Shelf A and Room 2, a person, a case, two items.
const long orgId = 1, officeId = 1, userId = 1;
// Keys are assigned only when the seed is saved, so these two are read back afterwards for the
// check-in and the move.
long shelfA, room2;
using (var db = dbFactory())
{
    var org = new Organization { Name = "County Lab", Active = true };
    var office = new Office { Name = "Main office", Organization = org, Active = true };
    // IsAdmin is set on the only user, who is the acting user in every call below.
    db.Users.Add(new User { FirstName = "Ann", LastName = "Lee", UserName = "ann", Email = "ann@example.org", Organization = org, Office = office, Active = true, IsAdmin = true });
    var room = new Location { Name = "Room 1", Office = office, Active = true, CanStoreHere = true };
    var shelf = new Location { Name = "Shelf A", Office = office, Parent = room, Active = true, CanStoreHere = true };
    // Room 2 is added without a variable, which is why its id is found by name after saving.
    db.Locations.AddRange(room, shelf, new Location { Name = "Room 2", Office = office, Active = true, CanStoreHere = true });
    db.Categories.Add(new Category { Name = "Weapon" });
    // Statuses must be saved before ItemStatusList is built below, since NewItem takes its
    // starting status from that list.
    db.Statuses.AddRange(new ItemStatus { Name = "Checked In" }, new ItemStatus { Name = "Checked Out" }, new ItemStatus { Name = "Disposed" });
    // The one translation this run shows, as the migration ForbiddenAccessTranslation seeds it.
    db.CustomStringNames.Add(new CustomStringName { Name = "PERMISSIONS.FORBIDDEN_NO_ACCESS", DefaultValue = "Forbidden. You do not have access!" });
    // Item ids 1 and 2 match the _id values of the two Mongo items.
    db.ItemIds.AddRange(new ItemId { Item_Id = 1 }, new ItemId { Item_Id = 2 });
    // One save gives every seeded row its key.
    db.SaveChangesNoHistory();
    (shelfA, room2) = (shelf.Id, db.Locations.Single(l => l.Name == "Room 2").Id);
}
mongo.GetCollection<BsonDocument>("people").InsertOne(new BsonDocument { { "_id", 1L }, { "Name", "Bo Stone" }, { "OrganizationId", orgId } });
var statuses = new ItemStatusList(dbFactory);
// Every item starts with no location and the list's Out status, linked to case 1 as its primary
// and only case. SequentialOrgId repeats the id, and the barcode is a new Guid on each run.
BsonDocument NewItem(long id, string description) => new()
{
    { "_id", id }, { "Barcode", new BsonBinaryData(Guid.NewGuid(), GuidRepresentation.Standard) }, { "Description", description },
    { "CurrentOfficeId", officeId }, { "CreatingOrgId", orgId }, { "CustodyOrgId", BsonNull.Value }, { "DateCreated", DateTime.UtcNow },
    { "SequentialOrgId", id }, { "Active", true }, { "LocationId", BsonNull.Value }, { "StatusId", statuses.Out }, { "Status", statuses.OutName },
    { "PrimaryCaseId", 1L }, { "Cases", new BsonArray { 1L } }, { "SequentialCaseId", id.ToString().ToNestedSection().ToBsonDocument() },
    { "CategoryId", 1L }, { "CustodianId", BsonNull.Value }, { "SubmittedById", userId }, { "ParentItemId", BsonNull.Value },
    { "ParentItemDescription", BsonNull.Value }, { "ParentSequentialOrgId", BsonNull.Value }, { "ChildItems", new BsonArray() },
    { "ChildItemsAmount", 0 }, { "Notes", new BsonArray() }, { "NotesAmount", 0 }, { "FormData", new BsonArray() }, { "Version", "v1" }
};
// Case _id 1 is the PrimaryCaseId that every item refers to.
mongo.GetCollection<BsonDocument>("cases").InsertOne(new BsonDocument { { "_id", 1L }, { "OrganizationId", orgId }, { "CaseNumber", "C-1" }, { "OffenseTypeId", 1L }, { "OffenseType", "Theft" }, { "ItemsNotesAmount", 0 } });
// The documents are kept in an array so the same two can be indexed in Elasticsearch once the
// mapper exists.
var documents = new[] { NewItem(1, "Knife"), NewItem(2, "Phone") };
mongo.GetCollection<BsonDocument>("items").InsertMany(documents);

// The host's classes.
var jsonConverter = new JsonConverter(dbFactory);
var dataCache = new DataCache(dbFactory, mongo, jsonConverter, new SingleServerMemoryCacheStrategy(), NullLogger<DataCache>.Instance);
var fieldsSettings = new OrganizationFieldsSettingsHelper(dbFactory);
var people = new MongoPersonHandler(mongo, fieldsSettings);
var histories = new ItemHistoryHelper(mongo);
var forms = new FormListConverter(new ReportCustomFormFieldHelper(dataCache, new DateTimeHelper()), dataCache);
// mapper starts as null because the converter factory below refers to it. The lambda captures the
// variable, so converters created later receive the finished mapper.
IMapper mapper = null;
// The factory hands AutoMapper the three converters that need services, and creates any other
// requested type through its parameterless constructor.
mapper = new MapperConfiguration(cfg => cfg.AddProfile<AutomapperProfile>()).CreateMapper(type =>
    type == typeof(ItemViewModelConverterBase) ? new ItemViewModelConverterBase(mapper, dataCache, people, histories, dbFactory)
    : type == typeof(ItemHistoryConverter) ? new ItemHistoryConverter(mapper, dataCache, people, histories, dbFactory)
    : type == typeof(ItemCaseViewModelListConverter) ? new ItemCaseViewModelListConverter(dbFactory, mapper, new PropUtils(), forms)
    : Activator.CreateInstance(type));
var itemsEs = new EsUpdateHelper<ItemViewModelES>(esConfig, mapper);
// Both items are indexed before any transaction, so the search index starts from the same
// documents as MongoDB.
foreach (var document in documents)
    await itemsEs.AddDocAsync(mapper.Map<ItemViewModelES>(document));
var itemHandler = new MongoItemHandler(mongo, mapper, dbFactory, dataCache, fieldsSettings);
var permissions = new PermissionsHelper(dbFactory);
var caseLevelPermissions = new CaseLevelPermissionsHelper(dbFactory, permissions);
var translations = new TranslationsHelperBase(dbFactory);
var formHelper = new FormHelper(dbFactory, jsonConverter);
var itemHelper = new ItemHelper(mongo, mapper, itemsEs, new EsUpdateHelper<CaseViewModelES>(esConfig, mapper), itemHandler, dbFactory, fieldsSettings,
    new TasksHelper(dbFactory, mongo, caseLevelPermissions, formHelper), translations, esConfig, statuses, caseLevelPermissions, permissions, dataCache);
var transactions = new ItemTransactionHelper(people, new LocationHelper(dbFactory), itemHandler, storage, statuses, mongo, itemsEs, esConfig, dbFactory,
    new PropUtils(), dataCache, itemHelper, caseLevelPermissions, permissions, translations, mapper, new TransactionUpdateHelper(storage),
    new UserHelper(dbFactory), NullLogger<IItemTransactionHelper>.Instance, new SharedMediaHelper(dbFactory), new SharedNotesUtilHelper(dbFactory));
// The item helper is passed as a function, so it is resolved only when the history helper uses it.
var history = new ItemTransactionUpdateHelper(() => itemHelper, mapper, itemHandler, formHelper);
// Every transaction carries this Base64 text as its signature data.
var signature = Convert.ToBase64String("signed"u8.ToArray());

// A check-in to a location that does not exist is refused; then both items are checked in to
// Shelf A, the phone is moved to Room 2, and the items' history is written after each.
var lost = new TransactionViewModel<CheckIn> { Sigdata = signature, Transaction = new CheckIn { ReturnedById = 1, LocationId = 99 } };
lost.Transaction.Items.Add(await itemHandler.GetItemVm(1, orgId, false));
// The result is kept and printed last, after the other transactions.
var lostResult = await transactions.CreateCheckIn(lost, userId, true, false, orgId, officeId, 0);

var checkIn = new TransactionViewModel<CheckIn> { Sigdata = signature, Transaction = new CheckIn { ReturnedById = 1, LocationId = shelfA } };
foreach (var id in new[] { 1L, 2L })
    checkIn.Transaction.Items.Add(await itemHandler.GetItemVm(id, orgId, false));
Print("Check-in", await transactions.CreateCheckIn(checkIn, userId, true, false, orgId, officeId, 0));
// History for both items is written once the check-in has returned.
await history.SetItemHistory(new List<long> { 1, 2 }, orgId, officeId, userId, true, returnItems: false);

var move = new TransactionViewModel<Move> { Sigdata = signature, Transaction = new Move { MovedById = userId, LocationId = room2 } };
move.Transaction.Items.Add(await itemHandler.GetItemVm(2, orgId, false));
Print("Move", await transactions.CreateMove(move, userId, true, false, orgId, officeId, 0));
// Only the moved item gets a new history write.
await history.SetItemHistory(new List<long> { 2 }, orgId, officeId, userId, true, returnItems: false);

foreach (var id in new[] { 1L, 2L })
{
    var item = await itemHandler.GetItemVm(id, orgId, false);
    // LocationId.Value throws if an item has no location, so this loop relies on the check-in
    // above having placed both items.
    var path = await new LocationHelper(dbFactory).GetFullLocation(item.LocationId.Value, orgId);
    Console.WriteLine($"Item {id} ({item.Description}): {item.Status}, {path}, {await histories.GetItemHistoryCount(id)} history entries");
}

Print("Check-in to location 99", lostResult);

// An empty result is shown as done; any other text is printed as returned.
static void Print(string what, string result) => Console.WriteLine($"{what}: {(result == "" ? "done" : result)}");
