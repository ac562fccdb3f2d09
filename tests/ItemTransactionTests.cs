/*
 * Runs check-in, check-out, transfer, move and disposal through an ItemTransactionHelper wired as
 * Host shows, with Mongo items, SQLite rows and a temporary media folder. The constructor seeds
 * the translated strings used to build refusal messages and the two Mongo people the transactions
 * name. Each test stores an item through Stored, builds a TransactionViewModel carrying a base64
 * signature and calls the helper. It then checks the returned message, which is empty on success,
 * along with the stored Mongo item and SQL rows. Dispose removes the media folder after the
 * fixture's own cleanup.
 */
using AutoMapper;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.Enums;
using Core.Helpers.FieldsSettings;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Locations;
using Core.Helpers.Media;
using Core.Helpers.Mongo;
using Core.Helpers.Notes;
using Core.Helpers.Permissions;
using Core.Helpers.Transactions;
using Core.Helpers.Translations;
using Core.Helpers.Users;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using MongoDB.Bson;
using MongoDB.Driver;
using Stubs.Elasticsearch;
using Stubs.Files;
using Xunit;

namespace Backend.Tests;

/// <summary>
/// Check-in, check-out and transfer by an admin of A, with person 11 (Bo Stone) of B and person
/// 12 (Acme Ltd) of A, on the storage stand-in.
/// </summary>
public class ItemTransactionTests : ItemMongoFixture, IDisposable
{
    /// <summary>
    /// A fresh folder name for each test instance keeps media files from different tests apart; the
    /// folder may not exist yet, which is why Dispose and the first test check for it.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));
    private readonly ItemStatusList statuses;

    public ItemTransactionTests()
    {
        statuses = new ItemStatusList(dbFactory);
        using (var db = dbFactory())
        {
            // The helper's refusal messages are built from these default values, as in Returned
            // by: person not found.
            db.CustomStringNames.AddRange(new CustomStringName { Name = "ITEMS.CHECK_IN.RETURNED_BY", DefaultValue = "Returned by" },
                new CustomStringName { Name = "ITEMS.TRANSFER.FROM", DefaultValue = "Transferred from" },
                new CustomStringName { Name = "PEOPLE.PERSON_NOT_FOUND", DefaultValue = "person not found" });
            db.SaveChangesNoHistory();
        }
        // The check-in and transfer tests show that a person's OrganizationId decides whether that
        // person may act on an item.
        mongo.GetCollection<BsonDocument>("people").InsertMany(new[]
        {
            new BsonDocument { { "_id", 11L }, { "Name", "Bo Stone" }, { "OrganizationId", orgB } },
            new BsonDocument { { "_id", 12L }, { "Name", "Acme Ltd" }, { "OrganizationId", orgA } }
        });
    }

    /// <summary>
    /// Hides the fixture's Dispose with new; because this class re-declares IDisposable, xUnit's
    /// call maps here, so both the fixture cleanup and the folder delete run.
    /// </summary>
    public new void Dispose()
    {
        base.Dispose();
        if (Directory.Exists(root))
            Directory.Delete(root, true);
    }

    /// <summary>
    /// Each call builds a new helper on the shared factories; es is optional, and the refusal tests
    /// pass none.
    /// </summary>
    private ItemTransactionHelper Transactions(ElasticsearchStandIn es = null) => Host(dbFactory, mongo, mapper, dataCache, new LocalMediaStorageFileHelper(root), es);

    /// <summary>ItemTransactionHelper as the host joins it (the item helper and indexes as TaskHelpers joins them).</summary>
    internal static ItemTransactionHelper Host(Func<TrackerContext> dbFactory, IMongoFactory mongo, IMapper mapper, IDataCache dataCache, LocalMediaStorageFileHelper storage,
        ElasticsearchStandIn es = null)
    {
        // One config from TaskHelpers.Es and one fields helper and one permissions helper are
        // shared among the collaborators that need them.
        var (config, fields, permissions) = (TaskHelpers.Es(es), new OrganizationFieldsSettingsHelper(dbFactory), new PermissionsHelper(dbFactory));
        // The same storage goes to both the helper and TransactionUpdateHelper, which is how the
        // signature files end up under root, where the tests read them.
        return new ItemTransactionHelper(new MongoPersonHandler(mongo, fields), new LocationHelper(dbFactory), new MongoItemHandler(mongo, mapper, dbFactory, dataCache, fields), storage,
            new ItemStatusList(dbFactory), mongo, new EsUpdateHelper<ItemViewModelES>(config, mapper), config, dbFactory, new PropUtils(), dataCache,
            TaskHelpers.Items(dbFactory, mongo, mapper, dataCache, es), new CaseLevelPermissionsHelper(dbFactory, permissions), permissions, new TranslationsHelperBase(dbFactory),
            mapper, new TransactionUpdateHelper(storage), new UserHelper(dbFactory), NullLogger<IItemTransactionHelper>.Instance, new SharedMediaHelper(dbFactory),
            new SharedNotesUtilHelper(dbFactory));
    }

    /// <summary>
    /// Writes the raw document with the given status, then reads it back through the item handler,
    /// so the view model is the one the application's own mapping produces.
    /// </summary>
    private async Task<ItemViewModel> Stored(long id, long statusId, long creatingOrgId, long? custodyOrgId = null)
    {
        var item = NewItem(id, creatingOrgId, custodyOrgId);
        item["StatusId"] = statusId;
        Items.InsertOne(item);
        return await ItemHandler().GetItemVm(id, creatingOrgId, false);
    }

    /// <summary>
    /// Base64 of the three bytes abc; the success tests expect this text back in the stored
    /// signature file.
    /// </summary>
    private static string Signature => Convert.ToBase64String("abc"u8.ToArray());

    [Fact]
    public async Task CreateCheckIn_OfAnItemOfTheOrganizationNeedsItsOwnPerson()
    {
        // An item of organization A that is checked out, to be returned by person 11 of
        // organization B.
        var item = await Stored(2, statuses.Out, orgA);
        var tx = new TransactionViewModel<CheckIn> { Sigdata = Signature, Transaction = new CheckIn { ReturnedById = 11, LocationId = shelfA, Items = { item } } };

        // The refusal message joins the translated label and the not-found text, and the next
        // checks show that nothing was written or saved.
        Assert.Equal("Returned by: person not found", await Transactions().CreateCheckIn(tx, userId, true, false, orgA, officeA, 0));
        // Passes whether the folder was never created or exists without files.
        Assert.False(Directory.Exists(root) && Directory.EnumerateFiles(root).Any());
        using var db = dbFactory();
        Assert.Empty(db.CheckIns);
    }

    [Fact]
    public async Task CreateTransfer_NeedsTheTransferringPersonInTheOrganization()
    {
        var item = await Stored(2, statuses.Out, orgA);
        var tx = new TransactionViewModel<Transfer> { Sigdata = Signature, Transaction = new Transfer { TransferredFromId = 11, TransferredToId = 12, Items = { item } } };

        // Transferring from person 11, who belongs to B, fails on the from side.
        Assert.Equal("Transferred from: person not found", await Transactions().CreateTransfer(tx, userId, true, false, orgA, officeA, 0));
    }

    [Fact]
    public async Task CreateCheckIn_OfASharedItemBackToItsCreatorMarksItsSharedMediaAndNotesReturned()
    {
        using var es = await StartEs(1);
        // Created by A, held in B's custody and moved to B's office, both in Mongo and in the view
        // model passed in.
        var item = await Stored(1, statuses.Out, orgA, custodyOrgId: orgB);
        Items.UpdateOne(Builders<BsonDocument>.Filter.Eq("_id", 1L), Builders<BsonDocument>.Update.Set("CurrentOfficeId", officeB));
        item.CurrentOfficeId = officeB;
        using (var db = dbFactory())
        {
            // Media and notes shared with the custody org are recorded with the creating org, here
            // A.
            var medium = new Medium { Name = "m.jpg", OldName = "m.jpg", MediaType = MediaUploadType.Item, EntityId = 1, UploadUserId = userId, Active = true, OrganizationId = orgA, OfficeId = officeA };
            var note = new NoteItem { Text = "n", EntityId = 1, UserId = userId, OfficeId = officeA };
            db.MediumSharedItem.Add(new MediumSharedItem { Medium = medium, ItemCreatingOrgId = orgA });
            db.NoteSharedItem.Add(new NoteSharedItem { NoteItem = note, ItemCreatingOrgId = orgA });
            db.SaveChangesNoHistory();
        }
        var tx = new TransactionViewModel<CheckIn> { Sigdata = Signature, Transaction = new CheckIn { ReturnedById = 11, LocationId = shelfA, Items = { item } } };

        // Person 11 of B is accepted here, unlike in the first test, where the item was not in B's
        // custody.
        Assert.Equal("", await Transactions(es).CreateCheckIn(tx, userId, true, false, orgA, officeA, 0));

        using var check = dbFactory();
        // Returning the item to its creator flags each shared medium and note as returned.
        Assert.True(check.MediumSharedItem.Single().IsItemReturned);
        Assert.True(check.NoteSharedItem.Single().IsItemReturned);
        var stored = check.CheckIns.Include(c => c.MediumCheckIn).Single();
        var signature = stored.MediumCheckIn;
        // The person's name is copied into the check-in, and the signature medium stores the hash
        // of the decoded bytes.
        Assert.Equal(("Bo Stone", "900150983cd24fb0d6963f7d28e17f72"), (stored.ReturnedByName, signature.Hash));
        Assert.Equal("abc", File.ReadAllText(Path.Combine(root, signature.Name)));
        // GetValue with a BsonNull default treats a removed CustodyOrgId and one set to null
        // alike.
        Assert.True(Items.Find(FilterDefinition<BsonDocument>.Empty).Single().GetValue("CustodyOrgId", BsonNull.Value).IsBsonNull);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task CreateCheckIn_ByAnotherOrganizationTakesCustodyOfASharedItemAndEndsItsOwnLoan(bool shared)
    {
        using var es = await StartEs(3);
        // The item is created by B and lent to A; when shared, B also holds custody.
        var item = await Stored(3, statuses.Out, orgB, custodyOrgId: shared ? orgB : null);
        Items.UpdateOne(Builders<BsonDocument>.Filter.Eq("_id", 3L), Builders<BsonDocument>.Update.Set("LoaningOrgId", orgA));
        item.LoaningOrgId = orgA;
        // Person 12 belongs to A, the organization checking the item in.
        var tx = new TransactionViewModel<CheckIn> { Sigdata = Signature, Transaction = new CheckIn { ReturnedById = 12, LocationId = shelfA, Items = { item } } };

        Assert.Equal("", await Transactions(es).CreateCheckIn(tx, userId, true, false, orgA, officeA, 0));

        var stored = Items.Find(FilterDefinition<BsonDocument>.Empty).Single();
        // When shared, custody moves to A; when not, it ends null; either way the loan from A is
        // cleared. The cast and ?? turn the null case into BsonNull so it can be compared with the
        // stored value.
        Assert.Equal(((BsonValue)(shared ? orgA : null) ?? BsonNull.Value, BsonNull.Value), (stored["CustodyOrgId"], stored["LoaningOrgId"]));
    }

    [Fact]
    public async Task CreateCheckOut_SharingToAnotherOrganizationTakesItsPersonAndRecordsTheShare()
    {
        using var es = await StartEs(1);
        // An item that is checked in, about to be checked out to organization B.
        var item = await Stored(1, statuses.In, orgA);
        long reasonId;
        using (var db = dbFactory())
        {
            // The reason is saved first so its generated id can go into the check-out.
            var reason = new CheckOutReason { Name = "Court" };
            db.CheckOutReasons.Add(reason);
            db.SaveChangesNoHistory();
            reasonId = reason.Id;
        }
        var tx = new TransactionViewModel<CheckOut>
        {
            Sigdata = Signature, ContainerIds = new List<long>(), Transaction = new CheckOut { TakenById = 11, ReasonId = reasonId, DestinationOrganizationId = orgB, Items = { item } }
        };

        Assert.Equal("", await Transactions(es).CreateCheckOut(tx, userId, true, false, orgA, officeA, 0));

        // The helper writes the person's name back into the transaction object that was passed in.
        Assert.Equal("Bo Stone", tx.Transaction.TakenByName);
        var stored = Items.Find(FilterDefinition<BsonDocument>.Empty).Single();
        // Sharing to B records B in SharedOrgIds, hands custody to B and keeps office A as the
        // item's last home office.
        Assert.Equal((new BsonArray { orgB }, orgB, officeA), (stored["SharedOrgIds"].AsBsonArray, stored["CustodyOrgId"].AsInt64, stored["LastHomeOfficeId"].AsInt64));
    }

    [Fact]
    public async Task CreateMove_RefusesAnInactiveTargetInWordsElseMovesTheItem()
    {
        using var es = await StartEs(1);
        var item = await Stored(1, statuses.In, orgA);
        // Places the item on shelfA before any move is tried.
        Items.UpdateOne(Builders<BsonDocument>.Filter.Eq("_id", 1L), Builders<BsonDocument>.Update.Set("LocationId", shelfA));
        using (var db = dbFactory())
        {
            // The inactive-location refusal text comes from this translated string.
            db.CustomStringNames.Add(new CustomStringName { Name = "LOCATION.INACTIVE_MSG", DefaultValue = "Location is inactive" });
            // Location 1335 is saved inactive with a fixed id.
            db.Locations.Add(new Location { Id = 1335, Name = "Old bin", OfficeId = officeA, Active = false });
            // One ItemId row for item 1; the stored move must link exactly one.
            db.ItemIds.Add(new ItemId { Item_Id = 1 });
            db.SaveChangesNoHistory();
        }
        TransactionViewModel<Move> Tx(long locationId) => new() { Sigdata = Signature, Transaction = new Move { MovedById = userId, LocationId = locationId, Items = { item } } };

        // Moving to the inactive location returns the text and leaves the item where it is; moving
        // to 1331, whose full path is Room 1, succeeds.
        Assert.Equal("Location is inactive", await Transactions(es).CreateMove(Tx(1335), userId, true, false, orgA, officeA, 0));
        Assert.Equal("", await Transactions(es).CreateMove(Tx(1331), userId, true, false, orgA, officeA, 0));

        Assert.Equal(1331L, Items.Find(FilterDefinition<BsonDocument>.Empty).Single()["LocationId"].AsInt64);
        using var check = dbFactory();
        var move = check.Moves.Include(m => m.ItemIds).Single();
        Assert.Equal((1331L, "Room 1"), (move.LocationId, move.LocationFullPath));
        Assert.Single(move.ItemIds);
    }

    [Fact]
    public async Task CreateDisposal_RefusesAnItemInCustodyElseDisposesIt()
    {
        using var es = await StartEs(1);
        var item = await Stored(1, statuses.In, orgA);
        // Item 2 is held in custody by its own creating org A, and that still counts as shared.
        var shared = await Stored(2, statuses.In, orgA, custodyOrgId: orgA);
        using (var db = dbFactory())
        {
            // DisposalMethod 1336 backs the MethodId used below, and the ItemId row for item 1 is
            // what the disposal links.
            db.AddRange(new ItemId { Item_Id = 1 }, new DisposalMethod { Id = 1336, Name = "Destroyed" });
            db.SaveChangesNoHistory();
        }
        TransactionViewModel<Disposal> Tx(ItemViewModel disposed) => new()
        {
            Sigdata = Signature, ContainerIds = new List<long>(), Transaction = new Disposal { DisposedById = userId, MethodId = 1336, Items = { disposed } }
        };

        // An item with any custody org is refused with this message, and nothing is disposed
        // before the second call.
        Assert.Equal("Shared Item can not be disposed.", await Transactions(es).CreateDisposal(Tx(shared), userId, true, false, orgA, officeA, 0));
        Assert.Equal("", await Transactions(es).CreateDisposal(Tx(item), userId, true, false, orgA, officeA, 0));

        // Only item 1 is checked: it now carries the Disposed status id.
        Assert.Equal(statuses.Disposed, Items.Find(Builders<BsonDocument>.Filter.Eq("_id", 1L)).Single()["StatusId"].AsInt64);
        using var check = dbFactory();
        // The disposal records the acting user and one linked item id; the is var pattern always
        // matches and serves only to unpack the single row.
        Assert.Equal(((long?)userId, 1), check.Disposals.Include(d => d.ItemIds).Single() is var d ? (d.DisposalUserId, d.ItemIds.Count) : default);
    }
}
