/*
 * Runs item custody transactions (check-in, undisposal, move, transfer, check-out and disposal)
 * across three stores: item documents in the Mongo "items" collection, an optional search index,
 * and SQL transaction rows reached through TrackerContext. Each public Create method follows the
 * same path. GetPermissionsErrorMessage validates the batch, the people or users named on the
 * transaction are verified, and the signature is uploaded. The in-memory view models are then
 * changed, and a matching ToDbs method maps Mongo ids to SQL keys, adds join rows and runs
 * concurrent batch updates on Mongo and search. Last, the transaction row is saved. Validation
 * problems come back as strings, with an empty string meaning success, while failed search updates
 * throw. The CustodyOrgId, SharedOrgIds, LastHomeOfficeId and LoaningOrgId fields record items
 * that are shared or lent between organisations.
 */
using AutoMapper;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Models.Enums;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.Enums;
using Core.Helpers.Extensions;
using Core.Helpers.Files;
using Core.Helpers.General;
using Core.Helpers.Helpers;
using Core.Helpers.Locations;
using Core.Helpers.Media;
using Core.Helpers.Mongo;
using Core.Helpers.Notes;
using Core.Helpers.Permissions;
using Core.Helpers.Translations;
using Core.Helpers.Users;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using MongoDB.Bson;
using MongoDB.Driver;
using Nest;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Linq.Dynamic.Core;

namespace Core.Helpers.Transactions
{
    /// <summary>
    /// Instances keep only the injected collaborators in readonly fields, so every call supplies
    /// its own user, organisation, office and language context as arguments.
    /// </summary>
    public class ItemTransactionHelper : IItemTransactionHelper
    {
        private readonly IMongoPersonHandler mongoPersonHandler;
        private readonly IMongoItemHandler mongoItemHandler;
        private readonly ILocationHelper locationHelper;
        private readonly IMediaStorageFileHelper mediaStorageFileHelper;
        /// <summary>
        /// Supplies the In, Out and Disposed status ids and names that the permission checks
        /// compare against and that the Mongo and search updates write.
        /// </summary>
        private readonly IItemStatusList itemStatusList;
        /// <summary>
        /// Gives raw BsonDocument access to the items collection. Updates name their fields with
        /// nameof on ItemViewModel properties, so the stored field names must match those property
        /// names.
        /// </summary>
        private readonly IMongoFactory mongoFactory;
        /// <summary>
        /// Runs the ctx._source update scripts built below against the search index; it is used
        /// only when elasticSearchConfig.UseElasticSearch is on.
        /// </summary>
        private readonly IEsUpdateHelper<ItemViewModelES> esUpdateHelper;
        private readonly IElasticSearchConfig elasticSearchConfig;
        /// <summary>
        /// Each call yields a new TrackerContext, which the methods wrap in using blocks so that a
        /// context lives for a single query or save.
        /// </summary>
        private readonly Func<TrackerContext> dbFactory;
        private readonly IPropUtils propUtils;
        private readonly IDataCache dataCache;
        /// <summary>
        /// Provides the Mongo-to-SQL item id map and the current status lookups that the ToDbs
        /// methods and the permission check rely on.
        /// </summary>
        private readonly IItemHelper itemHelper;
        private readonly ICaseLevelPermissionsHelper caseLevelPermissionsHelper;
        private readonly IPermissionsHelper permissionsHelper;
        private readonly ITranslationsHelperBase translationsHelperBase;
        private readonly ISharedNotesUtilHelper sharedNotesUtilHelper;
        private readonly ISharedMediaHelper sharedMediaHelper;
        private readonly IMapper mapper;
        private readonly ITransactionUpdateHelper transactionUpdateHelper;
        private readonly IUserHelper userHelper;
        private readonly ILogger<IItemTransactionHelper> logger;
        public ItemTransactionHelper(IMongoPersonHandler mongoPersonHandler, ILocationHelper locationHelper, IMongoItemHandler mongoItemHandler,
            IMediaStorageFileHelper mediaStorageFileHelper, IItemStatusList itemStatusList, IMongoFactory mongoFactory,
            IEsUpdateHelper<ItemViewModelES> esUpdateHelper, IElasticSearchConfig elasticSearchConfig, Func<TrackerContext> dbFactory,
            IPropUtils propUtils, IDataCache dataCache, IItemHelper itemHelper, ICaseLevelPermissionsHelper caseLevelPermissionsHelper,
            IPermissionsHelper permissionsHelper, ITranslationsHelperBase translationsHelperBase, IMapper mapper,
            ITransactionUpdateHelper transactionUpdateHelper, IUserHelper userHelper, ILogger<IItemTransactionHelper> logger,
            ISharedMediaHelper sharedMediaHelper, ISharedNotesUtilHelper sharedNotesUtilHelper)
        {
            this.mongoPersonHandler = mongoPersonHandler;
            this.mongoItemHandler = mongoItemHandler;
            this.locationHelper = locationHelper;
            this.mediaStorageFileHelper = mediaStorageFileHelper;
            this.itemStatusList = itemStatusList;
            this.mongoFactory = mongoFactory;
            this.esUpdateHelper = esUpdateHelper;
            this.elasticSearchConfig = elasticSearchConfig;
            this.dbFactory = dbFactory;
            this.propUtils = propUtils;
            this.dataCache = dataCache;
            this.itemHelper = itemHelper;
            this.caseLevelPermissionsHelper = caseLevelPermissionsHelper;
            this.permissionsHelper = permissionsHelper;
            this.translationsHelperBase = translationsHelperBase;
            this.sharedMediaHelper = sharedMediaHelper;
            this.sharedNotesUtilHelper = sharedNotesUtilHelper;
            this.mapper = mapper;
            this.transactionUpdateHelper = transactionUpdateHelper;
            this.userHelper = userHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Decodes the base64 signature image into memory, fills the medium's upload metadata with
        /// a random .png name, hashes the bytes and streams them to media storage under that name.
        /// CreateCheckIn calls this private method; the other Create methods upload through
        /// transactionUpdateHelper.UploadMedium.
        /// </summary>
        private async Task UploadMedium<T>(string sigData, long userId, TransactionMedium<T> medium) where T : ITransaction
        {
            var ms = new MemoryStream(Convert.FromBase64String(sigData));
            medium.OldName = "sigupload.png";
            medium.UploadUserId = userId;
            medium.UploadDate = DateTime.UtcNow;
            medium.Active = true;
            // Only the stem of the random file name is kept and ".png" is appended, so each stored
            // signature gets a fresh name while OldName holds the fixed nominal upload name.
            medium.Name = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".png";
            medium.Hash = mediaStorageFileHelper.MD5FromStream(ms);
            // Rewinds to the first byte after hashing so the upload sends the whole image rather
            // than starting where the hash read stopped.
            ms.Seek(0, SeekOrigin.Begin);
            await mediaStorageFileHelper.Stream(ms, medium.Name, "", true, "");
            ms.Close();
        }

        /// <summary>
        /// Returns a user-facing error string, or an empty string once the check-in row has been
        /// saved. The Mongo and search writes happen inside CreateCheckinToDbs before
        /// SaveChangesAsync, so the SQL row is the last thing written. isUndisposalRequest switches
        /// the permission rules to undisposal; CreateCheckInUndispose sets it.
        /// </summary>
        public async Task<string> CreateCheckIn(GeneralViewModels.TransactionViewModel<CheckIn> tx,
            long userId, bool isAdmin, bool isOrgAdmin, long orgId, long officeId, long languageTemplateId, bool isUndisposalRequest = false)
        {
            // This is a separate list, so reassigning it below to the fetched Mongo copies leaves
            // tx.Transaction.Items as it was received.
            var items = tx.Transaction.Items.ToList();

            // The target LocationId is passed so the check-in branch of the permission check can
            // ask whether the user may store items there.
            var permissionsError = await GetPermissionsErrorMessage(items, userId, isAdmin, isOrgAdmin, orgId, officeId, languageTemplateId, ModelType.CheckIns, tx.Transaction.LocationId, isUndisposalRequest);

            if (!string.IsNullOrEmpty(permissionsError))
            {
                return permissionsError;
            }

            var isOrgItemSharingCheckInBackToCreatingOrg = false;
            var isOrgItemSharingCheckInBackToAnotherSharingOrg = false;

            // When any item was created by another organisation, all items are reloaded from
            // Mongo, one GetItems query per creating org. Every item, including those created by
            // orgId, is replaced by its fetched copy, so CustodyOrgId and CurrentOfficeId below
            // come from the stored documents. Items that the handler does not return drop out of
            // the check-in.
            if (items.Any(x => x.CreatingOrgId != orgId))
            {
                var mongoItems = new List<ItemViewModel>();
                var groupsByOrgId = items.GroupBy(i => i.CreatingOrgId);

                foreach (var group in groupsByOrgId)
                {
                    mongoItems.AddRange(await mongoItemHandler.GetItems(group.Select(i => i.Id), group.Key, true));
                }

                items = mongoItems;
            }

            // True only when every item has a custody org. On an empty list All would return true,
            // but the permission check has already rejected empty batches.
            var areAllItemsShared = items.All(c => c.CustodyOrgId != null);

            // Both sharing flags are taken from the first item only, relying on the earlier check
            // that all items sit in one organisation. Example: an item created by org 4, shared to
            // org 9 and now in an org 9 office sets the back-to-creating-org flag when org 4
            // checks it in. If org 6 checks it in while custody is still 9, the
            // back-to-another-sharing-org flag is set instead.
            if (areAllItemsShared && AreAllNotInCurrentOrg(items, orgId))
            {
                // The source organisation is the org that owns the first item's current office,
                // found through the cached office table.
                tx.Transaction.SourceOrganizationId = dataCache.GetOfficeWithOrg(items.First().CurrentOfficeId).OrganizationId;

                if (items.First().CreatingOrgId == orgId)
                {
                    isOrgItemSharingCheckInBackToCreatingOrg = true;
                }
                else if (items.First().CustodyOrgId.Value != orgId)
                {
                    isOrgItemSharingCheckInBackToAnotherSharingOrg = true;
                }
            }

            // FillTransactionFields receives the caller's officeId here. With UseLastLocation the
            // transaction's OfficeId and Office are replaced further down from the chosen
            // location's office.
            transactionUpdateHelper.FillTransactionFields(tx, officeId, orgId);

            tx.Transaction.CheckedInById = userId;

            var returnedByName = string.Empty;
            // A fully shared batch may be returned by a person registered in any organisation, so
            // that lookup is not limited to orgId. Otherwise the person must exist in orgId.
            if (areAllItemsShared)
            {
                var personVm = await mongoPersonHandler.GetPersonFromAnyOrg(tx.Transaction.ReturnedById);
                if (personVm == null)
                {
                    return GetInvalidPersonErrorMessage(languageTemplateId, "ITEMS.CHECK_IN.RETURNED_BY");
                }

                returnedByName = personVm.Name;
            }
            else
            {
                var (personBson, validationError) = await GetAndVerifyTransactionPerson(tx.Transaction.ReturnedById, orgId, languageTemplateId, "ITEMS.CHECK_IN.RETURNED_BY");
                if (personBson == null)
                {
                    return validationError;
                }

                returnedByName = personBson.GetValue("Name")?.AsString;
            }

            tx.Transaction.ReturnedByName = returnedByName;

            // The signature is uploaded and attached before any store is written, so a storage
            // failure ends the check-in with no item changed.
            var medium = new MediumCheckIn();
            await this.UploadMedium(tx.Sigdata, userId, medium);
            tx.Transaction.MediumCheckIn = medium;

            using (var db = dbFactory())
            {
                // First throws when the location id does not exist. The permission check has
                // already run CanUserStoreInLocation for this id.
                var location = db.Locations.First(l => l.Id == tx.Transaction.LocationId);

                // With UseLastLocation the transaction's office follows the chosen location's
                // office instead of the caller's office. SetItemCheckinDetails writes that office
                // to the items.
                if (tx.UseLastLocation)
                {
                    tx.Transaction.OfficeId = location.OfficeId;
                    officeId = location.OfficeId;
                    // Include loads the Organization, so Office.Organization.Name can be passed to
                    // SetItemCheckinDetails below.
                    tx.Transaction.Office = db.Offices.Include(x => x.Organization).Single(i => i.Id == location.OfficeId);
                }
                else
                {
                    tx.Transaction.Office = db.Offices.Include(x => x.Organization).Single(i => i.Id == officeId);
                }

                tx.Transaction.Location = location;
                await locationHelper.GetFullLocations(orgId, items);
                tx.Transaction.LocationFullPath = await locationHelper.GetFullLocation(tx.Transaction.LocationId, orgId);

                // Only the in-memory view models change here; the stores are written by
                // CreateCheckinToDbs next. A non-empty result is the location error from the first
                // item that failed.
                var result = await SetItemCheckinDetails(items, location, tx.Transaction.OfficeId, tx.Transaction.Office.Name, orgId,
                    tx.Transaction.Office.Organization.Name, isOrgItemSharingCheckInBackToCreatingOrg, isOrgItemSharingCheckInBackToAnotherSharingOrg);

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                // Writes Mongo and search and adds the CheckInItem join rows to tx.Transaction, so
                // it must run before the Add and SaveChangesAsync below.
                await CreateCheckinToDbs(items, tx.Transaction);

                // The Mongo update in CreateCheckinToDbs leaves CustodyOrgId alone for items that
                // stay shared, so this separate call moves custody to the receiving org in Mongo
                // and search.
                if (isOrgItemSharingCheckInBackToAnotherSharingOrg)
                {
                    await UpdateCustodyOrgOnCheckIn(items.Select(i => i.Id).ToArray(), orgId);
                }

                db.CheckIns.Add(tx.Transaction);
                // SaveChangesAsync writes the CheckIn together with the join rows that
                // CreateCheckinToDbs added to it.
                await db.SaveChangesAsync();
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives each view model the checked-in state: current office and org, In status, no
        /// custodian, the new location and a cleared incoming org. Returns null on success, or the
        /// first location error; items handled before that error stay modified.
        /// </summary>
        private async Task<string> SetItemCheckinDetails(
            List<ItemViewModel> items,
            Location location,
            long officeId,
            string officeName,
            long orgId,
            string orgName,
            bool isOrgItemSharingCheckInBackToCreatingOrg,
            bool isOrgItemSharingCheckInBackToAnotherSharingOrg)
        {
            foreach (var item in items)
            {
                item.CurrentOfficeId = officeId;

                // LoaningOrgId is cleared in memory only when the receiving org is the lending
                // org. CreateCheckinToDbs decides the stored value with its own rule.
                var isItemReturningToLoaningOrg = orgId == item.LoaningOrgId;
                if (isItemReturningToLoaningOrg)
                {
                    item.LoaningOrgId = null;
                }

                item.StatusId = itemStatusList.In;
                item.Status = itemStatusList.InName;

                item.CustodianId = null;
                item.Custodian = null;

                // Returning to the creating org ends sharing: custody and the last home office are
                // cleared, and each item's shared media and notes are marked returned, one awaited
                // call at a time.
                if (isOrgItemSharingCheckInBackToCreatingOrg)
                {
                    item.LastHomeOfficeId = null;
                    item.CustodyOrgId = null;

                    await sharedMediaHelper.SetReturned(item.Id);
                    await sharedNotesUtilHelper.SetReturned(item.Id);
                }
                else if (isOrgItemSharingCheckInBackToAnotherSharingOrg)
                {
                    // A check-in by a third sharing org makes that org the new custody holder.
                    item.CustodyOrgId = orgId;
                }

                // Passing locationRequired as true makes UpdateLocationInfo reject ids of 0 or
                // less and blank names.
                var locationResult = UpdateLocationInfo(item, true, location.Id, location.Name);
                if (!string.IsNullOrWhiteSpace(locationResult))
                {
                    return locationResult;
                }

                // Cleared on every check-in, as the Mongo update in UpdateMultipleItemsOnCheckIn
                // also does.
                item.IncomingOrgId = null;

                item.CurrentOfficeName = officeName;
                item.CurrentOrgId = orgId;
                item.CurrentOrgName = orgName;
            }

            return null;
        }

        /// <summary>
        /// Sets CustodyOrgId to orgId on every listed item, first in the Mongo items collection and
        /// then, when search is enabled, in the index. The Mongo write is not undone if the search
        /// update fails; the thrown exception wraps the search client's original exception.
        /// </summary>
        private async Task UpdateCustodyOrgOnCheckIn(long[] mongoItemIds, long orgId)
        {
            var filter = Builders<BsonDocument>.Filter.In("_id", mongoItemIds);
            var change = Builders<BsonDocument>.Update.Set(nameof(ItemViewModel.CustodyOrgId), orgId);

            await mongoFactory.GetCollection<BsonDocument>("items")
                              .UpdateManyAsync(filter, change);

            // The Any check skips the search round trip for an empty array.
            if (elasticSearchConfig.UseElasticSearch && mongoItemIds.Any())
            {
                var esParams = new Dictionary<string, object> { { "custodyOrgId", orgId } };
                var result = await esUpdateHelper.ExecuteInIterations(esUpdateHelper.GetESClient(), mongoItemIds, "ctx._source.CustodyOrgId = params.custodyOrgId;", orgId, esParams);

                if (!result.IsValid)
                {
                    throw new Exception("Error updating items in elastic search", result.OriginalException);
                }
            }
        }

        /// <summary>
        /// Sorts the items into three groups by where they return and sends each group to
        /// UpdateMultipleItemsOnCheckIn with different flags, with all batches running
        /// concurrently. It also adds a CheckInItem join row for each item that has a SQL id, so
        /// checkin.Office and checkin.Location must be set before this is called.
        /// </summary>
        public async Task CreateCheckinToDbs(List<ItemViewModel> items, CheckIn checkin)
        {
            // Update Sql
            var mongoItemIdsOfReceivedItems = items.Select(i => i.Id).ToList();
            // Maps the Mongo item ids to SQL ItemIds rows. Each row's Item_Id is the Mongo id and
            // its Id is the SQL key used in the join rows.
            var sqlToMongoIdReferenceForReceivedItems = await itemHelper.GetItemIdsFromMongoIds(mongoItemIdsOfReceivedItems);

            var returnedItemIds = new List<long>();
            var itemsWithUpdatedLoaningOrgId = new List<long>();
            var itemsWithUnchangedLoaningOrgId = new List<long>();

            foreach (var item in items)
            {
                // This changes only the in-memory view model; the office stored in Mongo comes
                // from checkin.Office in the batch update below.
                item.CurrentOfficeId = checkin.OfficeId;

                // A null LoaningOrgId counts as returning to the lending org, so such items also
                // have LoaningOrgId written as null.
                var isItemReturningToLoaningOrg = checkin.OrganizationId == item.LoaningOrgId || item.LoaningOrgId == null;

                var isItemReturningToCreatingOrg = checkin.OrganizationId == item.CreatingOrgId;
                // The creating-org test wins, so an item both created and lent by the receiving
                // org lands only in returnedItemIds, which clears custody, last home office and
                // LoaningOrgId. Example: with receiving org 3, an item created by 5 and lent by 3
                // goes to itemsWithUpdatedLoaningOrgId. An item created by 5 and lent by 8 goes to
                // itemsWithUnchangedLoaningOrgId.
                if (isItemReturningToCreatingOrg)
                {
                    returnedItemIds.Add(item.Id);
                }
                else if (isItemReturningToLoaningOrg)
                {
                    itemsWithUpdatedLoaningOrgId.Add(item.Id);
                }
                else
                {
                    itemsWithUnchangedLoaningOrgId.Add(item.Id);
                }

                // SingleOrDefault throws if the id map holds two rows for one Mongo id.
                var primaryKeyOfTheItemId = sqlToMongoIdReferenceForReceivedItems.SingleOrDefault(i => i.Item_Id == item.Id);

                // Items without a SQL row are logged and skipped for the join table only. They
                // were already sorted into a group above, so their Mongo and search documents are
                // still updated.
                if (primaryKeyOfTheItemId == null)
                {
                    logger.LogWarning($"Item mongoId: {item.Id} not found in sql.");
                    continue;
                }

                lock (checkin)
                {
                    checkin.ItemIds.Add(new CheckInItem { ItemId = primaryKeyOfTheItemId.Id });
                }
            }

            var location = checkin.Location;
            var tasks = new List<Task>();

            // One client is created here and shared by all batches. It is null when search is
            // disabled, and the update methods then never use it.
            var esClient = elasticSearchConfig.UseElasticSearch ? esUpdateHelper.GetESClient() : null;

            // Split receives Count / 4 once a group has more than 100 ids and the full count
            // otherwise. Example: 400 returned ids are passed as batches of 100, so about four
            // updates run at once, while 80 ids form one batch.
            foreach (var batchOfReturnedItemIds in returnedItemIds.Split(returnedItemIds.Count > 100 ? returnedItemIds.Count / 4 : returnedItemIds.Count))
            {
                // The final true sets isOrgItemSharingCheckInBackToCreatingOrg, so these items
                // also get a null custody org and last home office.
                tasks.Add(UpdateMultipleItemsOnCheckIn(batchOfReturnedItemIds.ToArray(), checkin.Office, checkin.OrganizationId, location.Id, location.Name, true, esClient, true));
            }

            foreach (var batchWithUpdatedLoaningOrgId in itemsWithUpdatedLoaningOrgId.Split(itemsWithUpdatedLoaningOrgId.Count > 100 ? itemsWithUpdatedLoaningOrgId.Count / 4 : itemsWithUpdatedLoaningOrgId.Count))
            {
                tasks.Add(UpdateMultipleItemsOnCheckIn(batchWithUpdatedLoaningOrgId.ToArray(), checkin.Office, checkin.OrganizationId, location.Id, location.Name, true, esClient));
            }

            foreach (var batchWithUnchangedLoaningOrgId in itemsWithUnchangedLoaningOrgId.Split(itemsWithUnchangedLoaningOrgId.Count > 100 ? itemsWithUnchangedLoaningOrgId.Count / 4 : itemsWithUnchangedLoaningOrgId.Count))
            {
                tasks.Add(UpdateMultipleItemsOnCheckIn(batchWithUnchangedLoaningOrgId.ToArray(), checkin.Office, checkin.OrganizationId, location.Id, location.Name, false, esClient));
            }

            // An exception from any batch, such as a failed search update, surfaces here and stops
            // the caller before the check-in row is saved.
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Follows the CreateCheckIn flow with the undisposal flag set, so permissions are checked
        /// as Undispose on disposals and every item must currently be Disposed.
        /// </summary>
        public async Task<string> CreateCheckInUndispose(GeneralViewModels.TransactionViewModel<CheckIn> tx,
            long userId, bool isAdmin, bool isOrgAdmin, long orgId, long officeId, long languageTemplateId)
        {
            return await this.CreateCheckIn(tx, userId, isAdmin, isOrgAdmin, orgId, officeId, languageTemplateId, true);
        }

        /// <summary>
        /// With locationRequired, the item takes the given location as both its current and its
        /// last location; an id of 0 or less or a blank name returns a message instead. Without it,
        /// the item loses its current location, full location included. The previous location
        /// survives as LastLocation only if one was set. Returns an empty string on success, which
        /// callers test with IsNullOrWhiteSpace.
        /// </summary>
        public string UpdateLocationInfo(ItemViewModel item, bool locationRequired, long locationId = 0, string locationName = "")
        {
            if (locationRequired)
            {
                if (locationId <= 0 || string.IsNullOrWhiteSpace(locationName))
                {
                    return "Location can not be empty for checked in Item";
                }

                item.LocationId = locationId;
                item.Location = locationName;
                item.LastLocationId = item.LocationId;
                item.LastLocation = item.Location;
            }

            else
            {
                // The guard keeps an existing LastLocation when an item that has no current
                // location is cleared again, for example a checked-out item being disposed.
                if (item.LocationId != null)
                {
                    item.LastLocationId = item.LocationId;
                    item.LastLocation = item.Location;
                }
                item.LocationId = null;
                item.Location = null;
                item.FullLocation = null;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true when at least one listed item's Mongo document has a CurrentOfficeId other
        /// than officeId. Ids with no document are ignored, and the query stops at the first match.
        /// </summary>
        public async Task<bool> AreItemsFromDifferentOffice(long[] itemIds, long officeId)
        {
            var builder = Builders<BsonDocument>.Filter;
            var filter = builder.In("_id", itemIds) &
                         builder.Ne(propUtils.GetPropertyName<ItemViewModel>(x => x.CurrentOfficeId), officeId);
            var first = await mongoFactory.GetCollection<BsonDocument>("items")
                                 .Find(filter)
                                 .FirstOrDefaultAsync();

            return first != null;
        }

        /// <summary>
        /// A check-out shares items when it names a destination org that is neither the current org
        /// nor the items' creating org. Example: org 5 checking out its own item to org 7 is
        /// sharing. Org 7 sending an item created by 5 to org 5 is not.
        /// </summary>
        private bool IsOrgItemSharingCheckOut(long orgId, long? destinationOrgId, long creatingOrgId)
        {
            return destinationOrgId.HasValue &&
                destinationOrgId.Value != orgId &&
                creatingOrgId != destinationOrgId.Value;
        }

        /// <summary>
        /// Runs its checks in a fixed order and returns the first failing message, or an empty
        /// string when all pass. The order is office, shared disposal, single organisation,
        /// sharing, location access, transaction permission, then the status rules for the model
        /// type. Some messages are translated with languageTemplateId and some are fixed English.
        /// locationId defaults to -1 and is read only for check-ins.
        /// </summary>
        private async Task<string> GetPermissionsErrorMessage(List<ItemViewModel> items, long userId, bool isAdmin,
            bool isOrgAdmin, long orgId, long officeId, long languageTemplateId, ModelType modelType, long locationId = -1, bool isUndisposalRequest = false)
        {
            var itemsIds = items.Select(i => i.Id).ToArray();

            // Check-ins skip the same-office test, so items held in other offices or organisations
            // can be received.
            if (modelType != ModelType.CheckIns && await AreItemsFromDifferentOffice(itemsIds, officeId))
            {
                return "Can only edit items from current office";
            }

            if (modelType == ModelType.Disposals && AnyItemsShared(items))
            {
                return translationsHelperBase.GetTranslationOrDefault("TRANSACTION.SHARED_ITEM_CAN_NOT_DISPOSED.MESSAGE",
                    "Shared Item can not be disposed.", languageTemplateId);
            }

            // Items in the caller's office count as orgId without a cache lookup. An empty item
            // list gives zero distinct orgs and fails here, so callers never reach their later
            // First calls with an empty batch.
            if (!AllItemsLocatedInSameOrganization(items, orgId, officeId))
            {
                return translationsHelperBase.GetTranslationOrDefault("TRANSACTION.SOME_ITEMS_IN_DIFFERENT_ORG.MESSAGE",
                    "Can not perform a transaction for Items currently located in multiple different Organizations.", languageTemplateId);
            }

            // A batch with any item shared to some other org is rejected, except for check-ins
            // where CanCheckInSharedItems accepts the items' latest check-outs.
            if (AnyItemsSharedToDifferentOrganization(items, orgId) && (modelType != ModelType.CheckIns || !await CanCheckInSharedItems(itemsIds, orgId)))
            {
                return translationsHelperBase.GetTranslationOrDefault("TRANSACTION.SOME_ITEMS_IN_SHARED_ORG.MESSAGE",
                "Can not perform this transaction. One or more selected item(s) are currently shared to a different organization.", languageTemplateId);
            }

            // Transfers skip the location access test; every other type needs the user to reach
            // the location of every item.
            if (modelType != ModelType.Transfers)
            {
                var idsOfLocationsUserCanAccess = await locationHelper.GetAccessibleLocations(userId, isAdmin, orgId);
                var doesUserHaveAccessToLocsForAllItems = permissionsHelper.AllItemLocationsAccessibleByUser(items, idsOfLocationsUserCanAccess);

                if (!doesUserHaveAccessToLocsForAllItems)
                {
                    return "No access to location";
                }
            }

            var accessType = AccessType.Checkin;
            // Undisposal rewrites modelType, so the check-in status, undispose and storage checks
            // further down are skipped. The Disposals branch then requires every item to be
            // Disposed.
            if (isUndisposalRequest)
            {
                modelType = ModelType.Disposals;
                accessType = AccessType.Undispose;
            }

            var doesUserHavePermissions = await DoesUserHavePermissionForTransaction(
                itemsIds, isOrgAdmin, isAdmin, userId, officeId, orgId, modelType, accessType);

            if (!doesUserHavePermissions)
            {
                return translationsHelperBase.GetTranslationOrEmpty("TRANSACTION.NO_PERMISSION.MESSAGE", languageTemplateId);
            }

            // Statuses are looked up by item id for orgId rather than read from the view models
            // passed in.
            var currentItemsStatusIds = await itemHelper.GetItemsStatusIdsList(items.Select(x => x.Id), orgId);

            if (modelType == ModelType.CheckIns)
            {
                // Check-in accepts both Out and Disposed items. Disposed ones also need undispose
                // rights, which GetCheckInErrorMessage checks.
                if (currentItemsStatusIds.Any(statusId => statusId != itemStatusList.Out && statusId != itemStatusList.Disposed))
                    return "You can only Check In Items that are Checked Out or Disposed";

                var checkInErrorMessage = GetCheckInErrorMessage(items, isOrgAdmin, isAdmin, userId, officeId, orgId);
                if (!string.IsNullOrEmpty(checkInErrorMessage))
                {
                    return checkInErrorMessage;
                }

                // CanUserStoreInLocation returns a translation key, which is translated before it
                // is returned.
                var storeInLocationError = await locationHelper.CanUserStoreInLocation(userId, locationId, isAdmin, isOrgAdmin, orgId);

                if (!string.IsNullOrWhiteSpace(storeInLocationError))
                {
                    return translationsHelperBase.GetTranslationOrEmpty(storeInLocationError, languageTemplateId);
                }
            }

            if (modelType == ModelType.Transfers)
            {
                if (currentItemsStatusIds.Any(statusId => statusId != itemStatusList.Out))
                {
                    return "Not all items are in 'Checked Out' state.";
                }
            }

            if (modelType == ModelType.CheckOuts)
            {
                if (currentItemsStatusIds.Any(statusId => statusId != itemStatusList.In))
                {
                    return "Not all items are in 'Checked In' state.";
                }
            }

            if (modelType == ModelType.Moves)
            {
                if (currentItemsStatusIds.Any(statusId => statusId != itemStatusList.In))
                {
                    return "Not all items are in 'Checked In' state.";
                }
            }

            // A normal disposal rejects only items that are already Disposed, so both In and Out
            // items may be disposed.
            if (modelType == ModelType.Disposals)
            {
                if (!isUndisposalRequest)
                {
                    if (currentItemsStatusIds.Any(statusId => statusId == itemStatusList.Disposed))
                    {
                        return "Some items have already been disposed.";
                    }
                }
                else
                {
                    if (currentItemsStatusIds.Any(statusId => statusId != itemStatusList.Disposed))
                    {
                        return "Not all items are in 'Disposed' state.";
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks up the person as BSON in orgId and pairs it with an empty error. When no person is
        /// found it returns null with a translated "field: person not found" message built from
        /// fieldTitleTemplate.
        /// </summary>
        private async Task<(BsonDocument, string)> GetAndVerifyTransactionPerson(long personId, long orgId, long languageTemplateId, string fieldTitleTemplate)
        {
            var personBson = await mongoPersonHandler.GetPersonBson(personId, orgId, true, false);
            if (personBson == null)
            {
                return (null, GetInvalidPersonErrorMessage(languageTemplateId, fieldTitleTemplate));
            }

            return (personBson, string.Empty);
        }

        /// <summary>
        /// Succeeds when GetUserHomeOrExternalOrg finds the user for orgId; otherwise it returns
        /// false with a translated user-not-found message for the given field.
        /// </summary>
        private async Task<(bool, string)> VerifyTransactionUser(long userId, long orgId, long languageTemplateId, string fieldTitleTemplate)
        {
            var user = await userHelper.GetUserHomeOrExternalOrg(userId, orgId);
            if (user == null)
            {
                return (false, GetInvalidUserErrorMessage(languageTemplateId, fieldTitleTemplate));
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// The message is the translated field title, a colon, and then the translated not-found
        /// text.
        /// </summary>
        private string GetInvalidUserErrorMessage(long languageTemplateId, string fieldTitleTemplate)
        {
            var fieldTitle = translationsHelperBase.GetTranslationOrEmpty(fieldTitleTemplate, languageTemplateId);
            return $"{fieldTitle}: {translationsHelperBase.GetTranslationOrEmpty("USER.USER_NOT_FOUND", languageTemplateId)}";
        }

        private string GetInvalidPersonErrorMessage(long languageTemplateId, string fieldTitleTemplate)
        {
            var fieldTitle = translationsHelperBase.GetTranslationOrEmpty(fieldTitleTemplate, languageTemplateId);
            return $"{fieldTitle}: {translationsHelperBase.GetTranslationOrEmpty("PEOPLE.PERSON_NOT_FOUND", languageTemplateId)}";
        }

        /// <summary>
        /// True when no item sits in an office of orgId, with one cached office-to-org lookup per
        /// item.
        /// </summary>
        private bool AreAllNotInCurrentOrg(List<ItemViewModel> items, long orgId)
        {
            return items.All(i => dataCache.GetOfficeWithOrg(i.CurrentOfficeId).OrganizationId != orgId);
        }

        /// <summary>
        /// True when the items share exactly one creating org; an empty list gives zero groups and
        /// false.
        /// </summary>
        private bool AllItemsCreatedBySameOrganization(List<ItemViewModel> items)
        {
            return items.GroupBy(i => i.CreatingOrgId).Select(i => i.Key).Count() == 1;
        }

        private bool AllItemsLocatedInSameOrganization(List<ItemViewModel> items, long orgId, long officeId)
        {
            return items.Select(i => (i.CurrentOfficeId == officeId) ? orgId : dataCache.GetOfficeWithOrg(i.CurrentOfficeId).OrganizationId).Distinct().Count() == 1;
        }

        /// <summary>
        /// An item counts when it has a custody org and either the caller created it and custody is
        /// elsewhere, or the caller did not create it and does not hold custody. Example for caller
        /// 2: created by 2 with custody 2 does not count, created by 2 with custody 6 counts, and
        /// created by 6 with custody 2 does not count.
        /// </summary>
        private bool AnyItemsSharedToDifferentOrganization(List<ItemViewModel> items, long orgId)
        {
            return items.Any(i => i.CustodyOrgId is not null && ((orgId == i.CreatingOrgId && i.CustodyOrgId != i.CreatingOrgId) || (orgId != i.CreatingOrgId && i.CustodyOrgId != orgId)));
        }

        private bool AnyItemsShared(List<ItemViewModel> items)
        {
            return items.Any(i => i.CustodyOrgId.HasValue);
        }

        /// <summary>
        /// Maps the Mongo ids to SQL ItemIds keys and walks them in order, loading the most recent
        /// check-out by Date that contains each key. If that check-out contains every mapped key,
        /// the method returns true at once. If it came from another org with orgId as destination,
        /// the loop moves to the next key. No check-out, or any other case, returns false, and an
        /// empty key list returns true.
        /// </summary>
        private async Task<bool> CanCheckInSharedItems(long[] itemIds, long orgId)
        {
            using (var db = dbFactory())
            {
                // These are SQL keys, which is what CheckOutItem.ItemId refers to.
                var itemIdCheckOutItemIds = await db.ItemIds.Where(i => itemIds.Contains(i.Item_Id)).Select(i => i.Id).ToListAsync();
                foreach (var foundItemId in itemIdCheckOutItemIds)
                {
                    var checkOut = await db.CheckOuts
                        .SelectMany(c => c.ItemIds, (c, item) => new { checkOut = c, item })
                        .Where(pair => pair.item.ItemId == foundItemId)
                        .Select(pair => pair.checkOut)
                        .OrderByDescending(d => d.Date)
                        .FirstOrDefaultAsync();

                    if (checkOut != null)
                    {
                        // Except leaves nothing when every mapped key is in this check-out,
                        // meaning the whole batch went out together.
                        if (!itemIdCheckOutItemIds.Except(checkOut.ItemIds.Select(x => x.ItemId).ToList()).Any())
                        {
                            return true;
                        }

                        if (checkOut.OrganizationId != orgId && checkOut.DestinationOrganizationId.HasValue && checkOut.DestinationOrganizationId.Value == orgId)
                        {
                            continue;
                        }
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Admins and org admins always pass. Other users pass when a group linked to the
        /// location's hierarchy node is also a group they hold in officeId. A location with no node
        /// denies access.
        /// </summary>
        public async Task<bool> HasAccessToLocation(long locationId, long userId, long officeId, bool isOrgAdmin, bool isAdmin)
        {
            var hasAccessToLocation = false;

            if (isOrgAdmin || isAdmin)
            {
                hasAccessToLocation = true;
            }
            else
            {
                var locationHierarchy = await locationHelper.GetLocationHierarchyNode(locationId);

                if (locationHierarchy != null)
                {
                    var locationGroups = locationHelper.GetGroupIdListForLocation(locationHierarchy);

                    using (var _db = dbFactory())
                    {
                        var userGroups = _db.UserOfficePermissions.Where(op => op.UserId == userId && op.OfficeId == officeId)
                        .Select(op => op.GroupId).Distinct()
                        .ToList();
                        hasAccessToLocation = locationGroups.Any(l => userGroups.Contains(l));
                    }
                }
            }

            return hasAccessToLocation;
        }

        /// <summary>
        /// Only disposed items need extra rights: the user must be an admin, an org admin, or have
        /// undispose access for officeId. The list of accessible offices is fetched even when
        /// nothing is disposed.
        /// </summary>
        public string GetCheckInErrorMessage(ICollection<ItemViewModel> items, bool IsOrgAdmin, bool IsAdmin, long userId, long officeId, long orgId)
        {
            var hasDisposedItems = items.Any(i => i.StatusId == itemStatusList.Disposed);
            var officeIdsWithUndisposeAccess = permissionsHelper.GetOfficeIdsAccessible(userId, ModelType.Disposals, AccessType.Undispose, IsAdmin, orgId, true, true);

            var hasUndisposeCLP = officeIdsWithUndisposeAccess.Contains(officeId);
            var hasUndisposePermissions = IsOrgAdmin || IsAdmin || hasUndisposeCLP;
            if (hasDisposedItems && !hasUndisposePermissions)
                return "You have no permissions to Undispose items";
            return string.Empty;
        }

        /// <summary>
        /// Admins and empty batches pass at once. Each item under case-level restriction must be
        /// reachable through those rules. If every item is restricted that alone grants access;
        /// otherwise office-level access for officeId decides for the whole batch. Example: 5 items
        /// with 2 restricted and reachable still need office access, while 5 of 5 restricted and
        /// reachable do not.
        /// </summary>
        public async Task<bool> DoesUserHavePermissionForTransaction(long[] idsOfTransactionItems, bool isOrgAdmin, bool isSysAdmin, long userId, long officeId, long organizationId, ModelType modelType, AccessType accessType = AccessType.Checkin)
        {
            // No need to check further
            if (isOrgAdmin || isSysAdmin || idsOfTransactionItems.Length == 0)
            {
                return true;
            }

            // Do they have permission via CLP?
            caseLevelPermissionsHelper.PopulateBase(organizationId);

            var idsOfRestrictedItems = await caseLevelPermissionsHelper.GetRestrictedEntityIds(accessType, idsOfTransactionItems, PermissionsEntityType.Item, userId);

            if (idsOfRestrictedItems.Any())
            {
                foreach (var entityId in idsOfRestrictedItems)
                {
                    if (!caseLevelPermissionsHelper.HasUserCLPAccessOnModelType(new CLPEntityIdAndType(entityId, PermissionsEntityType.Item), userId, modelType, accessType))
                    {
                        return false;
                    }
                }

                // The counts are equal only when every transaction item is restricted; a partly
                // restricted batch falls through to the office check.
                if (idsOfRestrictedItems.Count == idsOfTransactionItems.Length)
                {
                    return true;
                }
            }

            // Do they have permission via office?
            var officeIdsWithAccess = permissionsHelper.GetOfficeIdsAccessible(userId, modelType, accessType, isSysAdmin, organizationId, true, true);
            return officeIdsWithAccess.Contains(officeId);
        }

        /// <summary>
        /// Writes the checked-in state to the Mongo items and, if enabled, to the search index:
        /// office, In status, no custodian, the new location as current and last, no incoming org,
        /// and an Unreviewed disposition authorisation. Two flags add clearing of LoaningOrgId, and
        /// of custody org plus last home office. An empty id array returns before any query.
        /// </summary>
        public async Task UpdateMultipleItemsOnCheckIn(
            long[] mongoItemIdsOfReceivedItems,
            Office office,
            long orgId,
            long locationId,
            string nameOfCheckInLoc,
            bool isSettingLoaningOrgToNull,
            ElasticClient client,
            bool isOrgItemSharingCheckInBackToCreatingOrg = false)
        {
            // Change the status of all the items received
            // Unreviewed status, has statusId of 1. Check out "dbadmin.DisposalAuthorizationStatus"
            var dispositionAuthorizationStatusId = (long)DispoAuthStatus.Unreviewed;
            var dispositionAuthorizationStatus = "Unreviewed";

            // Do not run the query unless needed
            if (!mongoItemIdsOfReceivedItems.Any())
            {
                return;
            }

            var idsOfItemsToUpdate = new BsonArray();

            foreach (var id in mongoItemIdsOfReceivedItems)
            {
                idsOfItemsToUpdate.Add(id);
            }

            var selectedItemsFilter = Builders<BsonDocument>.Filter.In("_id", idsOfItemsToUpdate);

            var changeToEachItem = Builders<BsonDocument>.Update
                                      .Set(nameof(ItemViewModel.CurrentOfficeId), office.Id)
                                      .Set(nameof(ItemViewModel.CurrentOfficeName), office.Name)
                                      .Set(nameof(ItemViewModel.StatusId), itemStatusList.In)
                                      .Set(nameof(ItemViewModel.Status), itemStatusList.InName)
                                      .Set(nameof(ItemViewModel.CustodianId), BsonNull.Value)
                                      .Set(nameof(ItemViewModel.Custodian), BsonNull.Value)
                                      .Set(nameof(ItemViewModel.LocationId), locationId)
                                      .Set(nameof(ItemViewModel.Location), nameOfCheckInLoc)
                                      .Set(nameof(ItemViewModel.IncomingOrgId), BsonNull.Value)
                                      .Set(nameof(ItemViewModel.LastLocationId), locationId)
                                      .Set(nameof(ItemViewModel.LastLocation), nameOfCheckInLoc)
                                      .Set(nameof(ItemViewModel.DispositionAuthorizationStatusId), dispositionAuthorizationStatusId)
                                      .Set(nameof(ItemViewModel.DispositionAuthorizationStatus), dispositionAuthorizationStatus);

            // LoaningOrgId is written only to Mongo; the search script below does not set it.
            if (isSettingLoaningOrgToNull)
            {
                changeToEachItem = changeToEachItem.Set("LoaningOrgId", BsonNull.Value);
            }

            if (isOrgItemSharingCheckInBackToCreatingOrg)
            {
                changeToEachItem = changeToEachItem
                           .Set(nameof(ItemViewModel.CustodyOrgId), BsonNull.Value)
                           .Set(nameof(ItemViewModel.LastHomeOfficeId), BsonNull.Value);
            }

            // The stopwatch feeds only Debug.WriteLine, whose calls are left out of builds without
            // DEBUG, so the timing does not affect results.
            var sw = Stopwatch.StartNew();

            await mongoFactory.GetCollection<BsonDocument>("items")
                              .UpdateManyAsync(selectedItemsFilter, changeToEachItem);

            sw.Stop();
            Debug.WriteLine($"4.2.1 - {sw.ElapsedMilliseconds} ms");
            sw.Restart();

            if (elasticSearchConfig.UseElasticSearch && mongoItemIdsOfReceivedItems.Any())
            {
                // The script mirrors the Mongo update and also sets the lower-case copies,
                // CustodianLC and LocationLC, that the index keeps beside the display values.
                var sb = new StringBuilder();
                sb.Append("ctx._source.CurrentOfficeId = params.officeId;");
                sb.Append("ctx._source.CurrentOfficeName = params.officeName;");
                sb.Append("ctx._source.StatusId = params.statusId;");
                sb.Append("ctx._source.Status = params.status;");
                sb.Append("ctx._source.CustodianId = params.custodianId;");
                sb.Append("ctx._source.Custodian = params.custodian;");
                // CustodianLC reuses the null custodian parameter.
                sb.Append("ctx._source.CustodianLC = params.custodian;");
                sb.Append("ctx._source.LocationId = params.locationId;");
                sb.Append("ctx._source.Location = params.location;");
                sb.Append("ctx._source.LocationLC = params.locationLC;");
                sb.Append("ctx._source.IncomingOrgId = params.incomingOrgId;");
                sb.Append("ctx._source.LastLocationId = params.lastLocationId;");
                sb.Append("ctx._source.LastLocation = params.lastLocation;");
                sb.Append("ctx._source.DispositionAuthorizationStatusId = params.dispositionAuthorizationStatusId;");
                sb.Append("ctx._source.DispositionAuthorizationStatus = params.dispositionAuthorizationStatus;");

                var esParams = new Dictionary<string, object>{
                    { "officeId", office.Id },
                    { "officeName", office.Name },
                    { "statusId", itemStatusList.In },
                    { "status", itemStatusList.InName },
                    { "custodianId", null },
                    { "custodian", null },
                    { "locationId", locationId },
                    { "location", nameOfCheckInLoc },
                    { "locationLC", nameOfCheckInLoc?.ToLower() },
                    { "incomingOrgId", null },
                    { "lastLocationId", locationId },
                    { "lastLocation", nameOfCheckInLoc },
                    { "dispositionAuthorizationStatusId", dispositionAuthorizationStatusId },
                    { "dispositionAuthorizationStatus", dispositionAuthorizationStatus }
                };

                if (isOrgItemSharingCheckInBackToCreatingOrg)
                {
                    sb.Append("ctx._source.CustodyOrgId = params.custodyOrgId;");
                    sb.Append("ctx._source.LastHomeOfficeId = params.lastHomeOfficeId;");
                    esParams.Add("custodyOrgId", null);
                    esParams.Add("lastHomeOfficeId", null);
                }

                // One script and one parameter set serve the whole batch, so every listed item
                // gets identical values. An invalid response throws after Mongo has already been
                // updated.
                var result = await esUpdateHelper.ExecuteInIterations(client, mongoItemIdsOfReceivedItems, sb.ToString(), orgId, esParams);

                if (!result.IsValid)
                {
                    throw new Exception("Error updating items in elastic search", result.OriginalException);
                }
            }

            sw.Stop();
            Debug.WriteLine($"4.2.2 - {sw.ElapsedMilliseconds} ms");
        }

        /// <summary>
        /// Validates the batch as a Move and refuses the move if any item already sits at the
        /// target. When no target id is given it can create or resolve a container location, then
        /// verifies the mover, uploads the signature and checks storage rights on the final
        /// location. After that the items are updated in Mongo and search and the Move row is
        /// saved. Returns an error string, or an empty string on success.
        /// </summary>
        public async Task<string> CreateMove(GeneralViewModels.TransactionViewModel<Move> tx, long userId, bool isAdmin,
                                      bool isOrgAdmin, long orgId, long officeId, long languageTemplateId, bool addToContainer = false,
                                      string locationStr = "", bool useContainerAutoNumbering = false)
        {
            var items = tx.Transaction.Items.ToList();

            var permissionsError = await GetPermissionsErrorMessage(items, userId, isAdmin, isOrgAdmin, orgId, officeId, languageTemplateId, ModelType.Moves);

            if (!string.IsNullOrEmpty(permissionsError))
            {
                return permissionsError;
            }

            // This runs before any container is created, so with addToContainer and a LocationId
            // of 0 it compares the items against 0.
            if (IsMoveToSameLocation(items, tx.Transaction.LocationId))
            {
                return "Can't move to the same location";
            }

            // A LocationId of 0 with addToContainer means a container is the target. It is either
            // auto-numbered or resolved from locationStr by SetContainerLocations.
            if (addToContainer && tx.Transaction.LocationId == 0)
            {
                try
                {
                    if (useContainerAutoNumbering)
                    {
                        var (containerLocation, error) = await locationHelper.CreateAutoNumberedContainer(orgId, officeId, userId, isAdmin, isOrgAdmin, languageTemplateId);
                        if (!string.IsNullOrEmpty(error))
                        {
                            return error;
                        }

                        tx.Transaction.LocationId = containerLocation.Id;
                    }
                    else
                    {
                        var location = await locationHelper.SetContainerLocations(locationStr, userId, officeId, orgId, isAdmin, isOrgAdmin);
                        tx.Transaction.LocationId = location.Id;
                    }
                }
                catch (BadRequestException ex)
                {
                    // Only BadRequestException becomes a message; its Message is used as a
                    // translation key without languageTemplateId.
                    return translationsHelperBase.GetTranslationOrEmpty(ex.Message);
                }
            }

            // MovedById must be a user found by the user helper, unlike the check-in and transfer
            // parties, which are looked up as people.
            var (isValidUser, validationError) = await VerifyTransactionUser(tx.Transaction.MovedById, orgId, languageTemplateId, "ITEMS.MOVE.MOVED_BY");
            if (!isValidUser)
            {
                return validationError;
            }

            transactionUpdateHelper.FillTransactionFields(tx, officeId, orgId);

            var tasks = new List<Task>();

            var medium = new MediumMove();
            tasks.Add(transactionUpdateHelper.UploadMedium(tx.Sigdata, userId, medium));
            tx.Transaction.MediumMove = medium;
            await Task.WhenAll(tasks);

            // The permission check ran without a location for moves, so storage rights on the
            // final target, including a container created above, are checked here.
            var strErr = await locationHelper.CanUserStoreInLocation(userId, tx.Transaction.LocationId, isAdmin, isOrgAdmin, orgId);

            if (!string.IsNullOrWhiteSpace(strErr))
            {
                return translationsHelperBase.GetTranslationOrEmpty(strErr, languageTemplateId);
            }

            using (var _db = dbFactory())
            {
                // SingleAsync throws when the target location does not exist.
                var foundLocation = await _db.Locations.SingleAsync(l => l.Id == tx.Transaction.LocationId);
                tx.Transaction.Location = foundLocation;

                await locationHelper.GetFullLocations(orgId, items);
                tx.Transaction.LocationFullPath = await locationHelper.GetFullLocation(tx.Transaction.LocationId, orgId);

                // Sets In status and the target as current and last location on each view model;
                // moves already require the In status.
                var result = SetItemMoveDetails(items, foundLocation);

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                // CreateMoveToDbs reads move.Location, so tx.Transaction.Location must be assigned
                // above first.
                await CreateMoveToDbs(items, tx.Transaction);

                _db.Moves.Add(tx.Transaction);

                await _db.SaveChangesAsync();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when every item took the location, or the first error from
        /// UpdateLocationInfo.
        /// </summary>
        private string SetItemMoveDetails(List<ItemViewModel> items, Location location)
        {
            foreach (var item in items)
            {
                item.StatusId = itemStatusList.In;
                item.Status = itemStatusList.InName;

                var locationResult = UpdateLocationInfo(item, true, location.Id, location.Name);

                if (!string.IsNullOrWhiteSpace(locationResult))
                {
                    return locationResult;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a MoveItem join row for each item found in SQL, logging and skipping the rest, then
        /// updates the location fields of all items in concurrent batches. Every Mongo id is
        /// updated, including those skipped for the join table.
        /// </summary>
        public async Task CreateMoveToDbs(List<ItemViewModel> items, Move move)
        {
            // Update Sql
            var mongoItemIdsOfReceivedItems = items.Select(i => i.Id).ToList();
            var sqlToMongoIdReferenceForReceivedItems = await itemHelper.GetItemIdsFromMongoIds(mongoItemIdsOfReceivedItems);

            foreach (var item in items)
            {
                var primaryKeyOfTheItemId = sqlToMongoIdReferenceForReceivedItems.SingleOrDefault(i => i.Item_Id == item.Id);

                if (primaryKeyOfTheItemId == null)
                {
                    logger.LogWarning($"Item mongoId: {item.Id} not found in sql.");
                    continue;
                }

                lock (move)
                {
                    move.ItemIds.Add(new MoveItem { ItemId = primaryKeyOfTheItemId.Id });
                }
            }

            var location = move.Location;
            var tasks = new List<Task>();

            var esClient = elasticSearchConfig.UseElasticSearch ? esUpdateHelper.GetESClient() : null;

            // Same batch sizing as check-in: with more than 100 ids Split gets Count / 4, so 250
            // ids are passed as batches of 62 with 2 left over.
            foreach (var mongoItemIds in mongoItemIdsOfReceivedItems.Split(mongoItemIdsOfReceivedItems.Count > 100 ? mongoItemIdsOfReceivedItems.Count / 4 : mongoItemIdsOfReceivedItems.Count))
            {
                tasks.Add(UpdateMultipleItemsOnMove(mongoItemIds.ToArray(), location, move.OrganizationId));
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// True when any of the items already has the target LocationId, so a move is refused even
        /// if only one item would stay where it is. The query runs synchronously against Mongo.
        /// </summary>
        public bool IsMoveToSameLocation(List<ItemViewModel> items, long moveToLocationId)
        {
            var movedItemsIds = items.Select(x => x.Id);
            var builder = Builders<BsonDocument>.Filter;
            var filter = builder.In("_id", movedItemsIds)
                         & builder.Eq(nameof(ItemViewModel.LocationId), moveToLocationId);
            return mongoFactory.GetCollection<BsonDocument>("items")
                                 .Find(filter)
                                 .Any();
        }

        /// <summary>
        /// Sets the target as current and last location in Mongo and, if enabled, in search, where
        /// LocationLC is also set. Status, office and FullLocation are not written here.
        /// </summary>
        public async Task UpdateMultipleItemsOnMove(IEnumerable<long> mongoItemIdsOfReceivedItems, Location location, long orgId)
        {
            var idsOfItemsToUpdate = new BsonArray();

            foreach (var id in mongoItemIdsOfReceivedItems)
            {
                idsOfItemsToUpdate.Add(id);
            }

            var selectedItemsFilter = Builders<BsonDocument>.Filter.In("_id", idsOfItemsToUpdate);

            var changeToEachItem = Builders<BsonDocument>.Update.Set(nameof(ItemViewModel.LocationId), location.Id)
                .Set(nameof(ItemViewModel.Location), location.Name)
                .Set(nameof(ItemViewModel.LastLocationId), location.Id)
                .Set(nameof(ItemViewModel.LastLocation), location.Name);

            await mongoFactory.GetCollection<BsonDocument>("items")
                .UpdateManyAsync(selectedItemsFilter, changeToEachItem);

            if (elasticSearchConfig.UseElasticSearch && mongoItemIdsOfReceivedItems.Any())
            {
                var sb = new StringBuilder();
                sb.Append("ctx._source.LocationId = params.locationId;");
                sb.Append("ctx._source.Location = params.location;");
                sb.Append("ctx._source.LocationLC = params.locationLC;");
                sb.Append("ctx._source.LastLocationId = params.lastLocationId;");
                sb.Append("ctx._source.LastLocation = params.lastLocation;");

                var client = esUpdateHelper.GetESClient();
                // location.Name is lowercased without a null check, so a location with no name
                // throws here when search is enabled.
                var esParams = new Dictionary<string, object>{
                    { "locationId", location.Id },
                    { "location", location.Name },
                    { "locationLC", location.Name.ToLower() },
                    { "lastLocationId", location.Id },
                    { "lastLocation", location.Name }
                };
                var result = await esUpdateHelper.ExecuteInIterations(client, mongoItemIdsOfReceivedItems, sb.ToString(), orgId, esParams);

                if (!result.IsValid)
                {
                    throw new Exception("Error updating items in elastic search", result.OriginalException);
                }
            }
        }

        /// <summary>
        /// Hands items in the Out status from one person to another within orgId. Both people are
        /// verified, each item's custodian becomes the receiving person, and then Mongo, search and
        /// the Transfer row are written. The caller is recorded as TransferredById. Returns an
        /// error string, or an empty string on success.
        /// </summary>
        public async Task<string> CreateTransfer(GeneralViewModels.TransactionViewModel<Transfer> tx, long userId, bool isAdmin, bool isOrgAdmin, long orgId, long officeId, long languageTemplateId)
        {
            var items = tx.Transaction.Items.ToList();

            var permissionsError = await GetPermissionsErrorMessage(items, userId, isAdmin, isOrgAdmin, orgId, officeId, languageTemplateId, ModelType.Transfers);

            if (!string.IsNullOrEmpty(permissionsError))
            {
                return permissionsError;
            }

            transactionUpdateHelper.FillTransactionFields(tx, officeId, orgId);

            tx.Transaction.TransferredById = userId;

            var tasks = new List<Task>();

            var medium = new MediumTransfer();
            // The upload task joins the same task list as the Mongo updates, so it runs while the
            // people are verified and is awaited at the WhenAll below.
            tasks.Add(transactionUpdateHelper.UploadMedium(tx.Sigdata, userId, medium));
            tx.Transaction.MediumTransfer = medium;

            // Transferred from
            var (personBsonTransferredFrom, transferredFromValidationError) = await GetAndVerifyTransactionPerson(tx.Transaction.TransferredFromId, orgId, languageTemplateId, "ITEMS.TRANSFER.FROM");
            if (personBsonTransferredFrom == null)
            {
                return transferredFromValidationError;
            }

            // The display name is copied from the person document so that the transfer stores it
            // with the id.
            tx.Transaction.TransferredFromName = personBsonTransferredFrom.GetValue("Name")?.AsString;

            // Transferred to
            var (personBsonTransferredTo, transferredToValidationError) = await GetAndVerifyTransactionPerson(tx.Transaction.TransferredToId, orgId, languageTemplateId, "ITEMS.TRANSFER.TO");
            if (personBsonTransferredTo == null)
            {
                return transferredToValidationError;
            }

            tx.Transaction.TransferredToName = personBsonTransferredTo.GetValue("Name")?.AsString;

            // Update Sql
            var mongoItemIdsOfReceivedItems = items.Select(i => i.Id).ToList();

            using (var _db = dbFactory())
            {
                var sqlToMongoIdReferenceForReceivedItems = await itemHelper.GetItemIdsFromMongoIds(mongoItemIdsOfReceivedItems);

                foreach (var item in items)
                {
                    // We need to update for the new custodian. 
                    item.CustodianId = tx.Transaction.TransferredToId;
                    item.Custodian = tx.Transaction.TransferredToName;

                    // Single throws when a Mongo id has no SQL row, so a transfer fails instead of
                    // skipping the item the way check-ins and moves do.
                    var primaryKeyOfTheItemId = sqlToMongoIdReferenceForReceivedItems.Single(i => i.Item_Id == item.Id);

                    tx.Transaction.ItemIds.Add(new TransferItem { ItemId = primaryKeyOfTheItemId.Id });
                }

                // In case there are too many ids, we create a charted promise for updating
                foreach (var mongoItemIds in mongoItemIdsOfReceivedItems.Split(1000))
                {
                    // Transfers use a fixed batch of 1000 ids, unlike the Count / 4 rule in the
                    // ToDbs methods.
                    tasks.Add(UpdateMultipleItemsOnTransfer(mongoItemIds.ToArray(), tx.Transaction.TransferredToId,
                        tx.Transaction.OrganizationId, tx.Transaction.TransferredToName));
                }

                // Waits for the signature upload and every batch update before the Transfer row is
                // added; any failure throws, and nothing is saved to SQL.
                await Task.WhenAll(tasks);

                _db.Transfers.Add(tx.Transaction);

                await _db.SaveChangesAsync();
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the custodian id and name change, and search also receives CustodianLC. Status and
        /// location keep their values.
        /// </summary>
        public async Task UpdateMultipleItemsOnTransfer(long[] mongoItemIdsOfReceivedItems, long transferredToId, long organizationId, string transferredToName)
        {
            var idsOfItemsToUpdate = new BsonArray();

            foreach (var id in mongoItemIdsOfReceivedItems)
            {
                idsOfItemsToUpdate.Add(id);
            }

            var selectedItemsFilter = Builders<BsonDocument>.Filter.In("_id", idsOfItemsToUpdate);

            var changeToEachItem = Builders<BsonDocument>.Update.Set(nameof(ItemViewModel.CustodianId), transferredToId)
                                                                .Set(nameof(ItemViewModel.Custodian), transferredToName);

            await mongoFactory.GetCollection<BsonDocument>("items")
                              .UpdateManyAsync(selectedItemsFilter, changeToEachItem);

            if (elasticSearchConfig.UseElasticSearch && mongoItemIdsOfReceivedItems.Any())
            {
                var sb = new StringBuilder();
                sb.Append("ctx._source.CustodianId = params.custodianId;");
                sb.Append("ctx._source.Custodian = params.custodian;");
                sb.Append("ctx._source.CustodianLC = params.custodianLC;");

                var client = esUpdateHelper.GetESClient();
                var esParams = new Dictionary<string, object>{
                    { "custodianId", transferredToId },
                    { "custodian", transferredToName },
                    { "custodianLC", transferredToName?.ToLower() }
                };
                var result = await esUpdateHelper.ExecuteInIterations(client, mongoItemIdsOfReceivedItems, sb.ToString(), organizationId, esParams);

                if (!result.IsValid)
                {
                    throw new Exception("Error updating items in elastic search", result.OriginalException);
                }
            }
        }

        /// <summary>
        /// Builds the TransferItem join rows and runs the custodian updates in Count / 4 batches
        /// once there are more than 100 ids, without saving the transfer. Single throws for any
        /// item missing from SQL.
        /// </summary>
        public async Task CreateTransferToDbs(List<ItemViewModel> items, Transfer transfer)
        {
            // Update Sql
            var mongoItemIdsOfReceivedItems = items.Select(i => i.Id).ToList();

            var sqlToMongoIdReferenceForReceivedItems = await itemHelper.GetItemIdsFromMongoIds(mongoItemIdsOfReceivedItems);

            foreach (var item in items)
            {
                var primaryKeyOfTheItemId = sqlToMongoIdReferenceForReceivedItems.Single(i => i.Item_Id == item.Id);

                lock (transfer)
                {
                    transfer.ItemIds.Add(new TransferItem { ItemId = primaryKeyOfTheItemId.Id });
                }
            }

            var tasks = new List<Task>();

            var esClient = elasticSearchConfig.UseElasticSearch ? esUpdateHelper.GetESClient() : null;

            foreach (var mongoItemIds in mongoItemIdsOfReceivedItems.Split(mongoItemIdsOfReceivedItems.Count > 100 ? mongoItemIdsOfReceivedItems.Count / 4 : mongoItemIdsOfReceivedItems.Count))
            {
                tasks.Add(UpdateMultipleItemsOnTransfer(mongoItemIds.ToArray(), transfer.TransferredToId, transfer.OrganizationId, transfer.TransferredToName));
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Checks items out to a person, optionally sharing them to another organisation. Items
        /// inside the listed containers of officeId are first added to the transaction. The batch
        /// is then validated, the sharing rules applied, the signature uploaded and the taker
        /// resolved. Last, the items are updated in Mongo and search and the CheckOut row is saved.
        /// </summary>
        public async Task<string> CreateCheckOut(GeneralViewModels.TransactionViewModel<CheckOut> tx, long userId, bool isAdmin,
            bool isOrgAdmin, long orgId, long officeId, long languageTemplateId)
        {
            var containerItemsBson = new List<BsonDocument>();
            var containerItemsVm = new List<ItemViewModel>();
            // Container contents are appended to tx.Transaction.Items, so items sent directly and
            // items found in containers are validated and checked out together.
            if (tx.ContainerIds.Any())
            {
                containerItemsBson = await itemHelper.GetItemsInLocations(tx.ContainerIds.ToList(), officeId);
                containerItemsVm = mapper.Map<List<ItemViewModel>>(containerItemsBson);
                if (!containerItemsVm.Any())
                {
                    return "No Items Found in Containers";
                }

                foreach (var item in containerItemsVm)
                {
                    tx.Transaction.Items.Add(item);
                }
            }

            var items = tx.Transaction.Items.ToList();

            var permissionsError = await GetPermissionsErrorMessage(items, userId, isAdmin, isOrgAdmin, orgId, officeId, languageTemplateId, ModelType.CheckOuts);

            if (!string.IsNullOrEmpty(permissionsError))
            {
                return permissionsError;
            }

            // The permission check has rejected empty batches, so First always finds an item.
            // Sharing is judged from the first item's creating org, and when a destination is set
            // the single-creator check below makes that item stand for all.
            var isOrgItemSharingCheckOut = IsOrgItemSharingCheckOut(orgId, tx.Transaction.DestinationOrganizationId, items.First().CreatingOrgId);
            // From-creating-org also requires every item to have been created by orgId; only then
            // does each item record its home office in LastHomeOfficeId.
            var isOrgItemSharingCheckOutFromCreatingOrg = isOrgItemSharingCheckOut && items.All(x => x.CreatingOrgId == orgId);

            // Only admins and org admins may share items to another organisation.
            if (isOrgItemSharingCheckOut && !(isAdmin || isOrgAdmin))
            {
                return translationsHelperBase.GetTranslationOrEmpty("TRANSACTION.ORG_ITEM_SHARING_NO_PERMISSIONS.MESSAGE", languageTemplateId);
            }

            // Any check-out with a destination org, sharing or not, needs a single creating org.
            if (tx.Transaction.DestinationOrganizationId != null && !AllItemsCreatedBySameOrganization(items))
            {
                return translationsHelperBase.GetTranslationOrDefault("TRANSACTION.SOME_ITEMS_CREATED_IN_MULTIPLE_ORG.MESSAGE",
                    "Can not perform a transaction for Items created in more than one single Organization.", languageTemplateId);
            }

            var tasks = new List<Task>();

            var medium = new MediumCheckOut();
            tasks.Add(transactionUpdateHelper.UploadMedium(tx.Sigdata, userId, medium));
            tx.Transaction.MediumCheckOut = medium;
            await Task.WhenAll(tasks);

            transactionUpdateHelper.FillTransactionFields(tx, officeId, orgId);

            tx.Transaction.CheckedOutById = userId;

            var (personBson, validationError) = await GetAndVerifyTransactionPerson(tx.Transaction.TakenById, orgId, languageTemplateId, "ITEMS.CHECK_OUT.TAKEN_BY");

            // If the taker is not a person in orgId, a sharing check-out looks them up in the
            // destination org. When both lookups fail, the error from the first one is returned.
            if (personBson == null && isOrgItemSharingCheckOut)
            {
                personBson = await mongoPersonHandler.GetPersonBson(tx.Transaction.TakenById, tx.Transaction.DestinationOrganizationId.Value, true, false);
            }

            if (personBson == null)
            {
                return validationError;
            }

            // TakenByName is stored on the check-out and reused as the custodian name on every
            // item.
            tx.Transaction.TakenByName = personBson.GetValue("Name")?.AsString;

            using (var _db = dbFactory())
            {
                // The view models changed here are the same objects held in tx.Transaction.Items,
                // and UpdateMultipleItemsOnCheckout later reads SharedOrgIds and LastHomeOfficeId
                // back from checkout.Items.
                var result = await SetCheckOutItemDetails(items, tx.Transaction.TakenById, tx.Transaction.TakenByName, tx.Transaction.DestinationOrganizationId,
                     isOrgItemSharingCheckOut, isOrgItemSharingCheckOutFromCreatingOrg);

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                await CreateCheckOutToDbs(items, tx.Transaction, isOrgItemSharingCheckOut, isOrgItemSharingCheckOutFromCreatingOrg);

                _db.CheckOuts.Add(tx.Transaction);

                await _db.SaveChangesAsync();
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the Out status and the taker as custodian, clears the current location while
        /// keeping it as the last one, and applies the sharing fields. Returns null, since
        /// UpdateLocationInfo never fails when no location is required.
        /// </summary>
        private async Task<string> SetCheckOutItemDetails(List<ItemViewModel> items, long takenById, string takenByName, long? destinationOrgId,
            bool isOrgItemSharingCheckOut, bool isOrgItemSharingCheckOutFromCreatingOrg)
        {
            foreach (var item in items)
            {
                item.StatusId = itemStatusList.Out;
                item.Status = itemStatusList.OutName;
                item.CustodianId = takenById;
                item.Custodian = takenByName;

                if (isOrgItemSharingCheckOut)
                {
                    item.CustodyOrgId = destinationOrgId.Value;

                    // SharedOrgIds comes from the stored item, fetched under its creating org, so
                    // ids already recorded in Mongo are kept. It is copied onto the view model
                    // only when the destination was added; otherwise the view model keeps its own
                    // list.
                    var foundItem = await mongoItemHandler.GetItemVm(item.Id, item.CreatingOrgId, true);

                    if (foundItem != null && !foundItem.SharedOrgIds.Contains(destinationOrgId.Value))
                    {
                        foundItem.SharedOrgIds.Add(destinationOrgId.Value);

                        item.SharedOrgIds = foundItem.SharedOrgIds;
                    }
                }

                if (isOrgItemSharingCheckOutFromCreatingOrg)
                {
                    // Records the office the item is leaving from as its home office.
                    item.LastHomeOfficeId = item.CurrentOfficeId;
                }

                var locationResult = UpdateLocationInfo(item, false);

                if (!string.IsNullOrWhiteSpace(locationResult))
                {
                    return locationResult;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds CheckOutItem join rows for items found in SQL, logging and skipping the others. It
        /// then runs UpdateMultipleItemsOnCheckout over Count / 4 batches once there are more than
        /// 100 ids, each batch using the shared search client.
        /// </summary>
        public async Task CreateCheckOutToDbs(List<ItemViewModel> items, CheckOut checkout, bool isOrgItemSharingCheckOut, bool isOrgItemSharingCheckOutFromCreatingOrg)
        {
            // Save to mongo & set sql id
            var mongoItemIdsOfReceivedItems = items.Select(i => i.Id).ToList();

            var sqlToMongoIdReferenceForReceivedItems = await itemHelper.GetItemIdsFromMongoIds(mongoItemIdsOfReceivedItems);

            foreach (var item in items)
            {
                var primaryKeyOfTheItemId = sqlToMongoIdReferenceForReceivedItems.SingleOrDefault(i => i.Item_Id == item.Id);

                if (primaryKeyOfTheItemId == null)
                {
                    logger.LogWarning($"Item mongoId: {item.Id} not found in sql.");
                    continue;
                }

                lock (checkout)
                {
                    checkout.ItemIds.Add(new CheckOutItem { ItemId = primaryKeyOfTheItemId.Id });
                }
            }

            // Update the Mongo Item
            var tasks = new List<Task>();
            var esClient = elasticSearchConfig.UseElasticSearch ? esUpdateHelper.GetESClient() : null;

            foreach (var mongoItemIds in mongoItemIdsOfReceivedItems.Split(mongoItemIdsOfReceivedItems.Count > 100 ? mongoItemIdsOfReceivedItems.Count / 4 : mongoItemIdsOfReceivedItems.Count))
            {
                tasks.Add(UpdateMultipleItemsOnCheckout(mongoItemIds.ToArray(), checkout.TakenByName, checkout.TakenById, checkout.OrganizationId, esClient, checkout, isOrgItemSharingCheckOut, isOrgItemSharingCheckOutFromCreatingOrg));
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Sets the Out status, the custodian and an empty location in Mongo for the whole batch.
        /// For sharing check-outs it then writes SharedOrgIds, CustodyOrgId and, when from the
        /// creating org, LastHomeOfficeId one item at a time, because those values differ per item.
        /// Search is updated the same way: one script for the batch, then one per item. Every id
        /// must belong to checkout.Items, or First throws.
        /// </summary>
        public async Task UpdateMultipleItemsOnCheckout(long[] mongoItemIdsOfReceivedItems, string takenByName,
            long takenById, long orgId, ElasticClient client, CheckOut checkout, bool isOrgItemSharingCheckOut, bool isOrgItemSharingCheckOutFromCreatingOrg)
        {
            var idsOfItemsToUpdate = new BsonArray();

            foreach (var id in mongoItemIdsOfReceivedItems)
            {
                idsOfItemsToUpdate.Add(id);
            }

            var selectedItemsFilter = Builders<BsonDocument>.Filter.In("_id", idsOfItemsToUpdate);

            // LocationId and Location become null and FullLocation becomes an empty string.
            var changedToEachItem = Builders<BsonDocument>.Update.Set(nameof(ItemViewModel.StatusId), itemStatusList.Out)
                .Set(nameof(ItemViewModel.Status), itemStatusList.OutName)
                .Set(nameof(ItemViewModel.CustodianId), takenById)
                .Set(nameof(ItemViewModel.Custodian), takenByName)
                .Set(nameof(ItemViewModel.LocationId), default(int?))
                .Set(nameof(ItemViewModel.Location), default(string))
                .Set(nameof(ItemViewModel.FullLocation), string.Empty);

            await mongoFactory.GetCollection<BsonDocument>("items")
                .UpdateManyAsync(selectedItemsFilter, changedToEachItem);

            if (isOrgItemSharingCheckOut)
            {
                foreach (var itemId in mongoItemIdsOfReceivedItems)
                {
                    // A one-element In filter targets just this item; its values come from the
                    // view model changed by SetCheckOutItemDetails.
                    var filter = Builders<BsonDocument>.Filter.In("_id", new long[] { itemId });

                    var change = Builders<BsonDocument>.Update
                        .Set(nameof(ItemViewModel.SharedOrgIds), checkout.Items.First(i => i.Id == itemId).SharedOrgIds.ToList())
                        .Set(nameof(ItemViewModel.CustodyOrgId), checkout.DestinationOrganizationId.Value);

                    if (isOrgItemSharingCheckOutFromCreatingOrg)
                    {
                        change = change.Set(nameof(ItemViewModel.LastHomeOfficeId), checkout.Items.First(i => i.Id == itemId).LastHomeOfficeId);
                    }

                    await mongoFactory.GetCollection<BsonDocument>("items")
                        .UpdateOneAsync(filter, change);
                }
            }

            // The client passed in is null when search is disabled, and it is used only inside
            // this branch.
            if (elasticSearchConfig.UseElasticSearch && mongoItemIdsOfReceivedItems.Any())
            {
                var sb = new StringBuilder();
                sb.Append("ctx._source.StatusId = params.statusId;");
                sb.Append("ctx._source.Status = params.status;");
                sb.Append("ctx._source.CustodianId = params.custodianId;");
                sb.Append("ctx._source.Custodian = params.custodian;");
                sb.Append("ctx._source.CustodianLC = params.custodianLC;");
                sb.Append("ctx._source.LocationId = params.locationId;");
                sb.Append("ctx._source.Location = params.location;");
                sb.Append("ctx._source.LocationLC = params.locationLC;");
                sb.Append("ctx._source.LocationFullPath = params.locationFullPath;");

                var esParams = new Dictionary<string, object>{
                    { "statusId", itemStatusList.Out },
                    { "status", itemStatusList.OutName },
                    { "custodianId", takenById },
                    { "custodian", takenByName },
                    { "custodianLC", takenByName?.ToLower() },
                    { "locationId", null },
                    { "location", null },
                    { "locationLC", null },
                    { "locationFullPath", "" }
                };

                var result = await esUpdateHelper.ExecuteInIterations(client, mongoItemIdsOfReceivedItems, sb.ToString(), orgId, esParams);

                if (!result.IsValid)
                {
                    throw new Exception("Error updating items in elastic search", result.OriginalException);
                }

                // This runs only after the batch script succeeded, so a failure here leaves status
                // and custodian already updated in search.
                if (isOrgItemSharingCheckOut)
                {
                    sb = new StringBuilder();
                    sb.Append("ctx._source.CustodyOrgId = params.custodyOrgId;");
                    sb.Append("ctx._source.SharedOrgIds = params.sharedOrgIds;");

                    if (isOrgItemSharingCheckOutFromCreatingOrg)
                    {
                        sb.Append("ctx._source.LastHomeOfficeId = params.lastHomeOfficeId;");
                    }

                    foreach (var itemId in mongoItemIdsOfReceivedItems)
                    {
                        esParams = new Dictionary<string, object>{
                            { "custodyOrgId", checkout.DestinationOrganizationId.Value },
                            { "sharedOrgIds", checkout.Items.First(i => i.Id == itemId).SharedOrgIds.ToList() },
                        };

                        if (isOrgItemSharingCheckOutFromCreatingOrg)
                        {
                            esParams.Add("lastHomeOfficeId", checkout.Items.First(i => i.Id == itemId).LastHomeOfficeId);
                        }

                        // Each item gets its own script call because sharedOrgIds and
                        // lastHomeOfficeId vary per item.
                        var res = await esUpdateHelper.ExecuteInIterations(client, new[] { itemId }, sb.ToString(), checkout.OrganizationId, esParams);

                        if (!res.IsValid)
                        {
                            throw new Exception("Error updating shared items in elastic search", res.OriginalException);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposes items, including everything in the listed containers of officeId. After the
        /// batch is validated as a Disposal, the disposing user and the optional witness are
        /// verified and the signature uploaded. The items then become Disposed with no location or
        /// custodian in Mongo and search, and the Disposal row is saved.
        /// </summary>
        public async Task<string> CreateDisposal(GeneralViewModels.TransactionViewModel<Disposal> tx, long userId, bool isAdmin,
            bool isOrgAdmin, long orgId, long officeId, long languageTemplateId)
        {
            var containerItemsBson = new List<BsonDocument>();
            var containerItemsVm = new List<ItemViewModel>();
            if (tx.ContainerIds.Any())
            {
                containerItemsBson = await itemHelper.GetItemsInLocations(tx.ContainerIds.ToList(), officeId);

                // Unlike check-out, emptiness is tested on the raw documents before they are
                // mapped.
                if (!containerItemsBson.Any())
                {
                    return "No Items Found In Containers";
                }

                containerItemsVm = mapper.Map<List<ItemViewModel>>(containerItemsBson);
                foreach (var item in containerItemsVm) tx.Transaction.Items.Add(item);
            }

            var items = tx.Transaction.Items.ToList();

            var permissionsError = await GetPermissionsErrorMessage(items, userId, isAdmin, isOrgAdmin, orgId, officeId, languageTemplateId, ModelType.Disposals);

            if (!string.IsNullOrEmpty(permissionsError))
            {
                return permissionsError;
            }

            transactionUpdateHelper.FillTransactionFields(tx, officeId, orgId);

            // DisposalUserId records the caller, while DisposedById comes from the transaction and
            // is verified as a user below.
            tx.Transaction.DisposalUserId = userId;

            var (isValidDisposedByUser, disposedByValidationError) = await VerifyTransactionUser(tx.Transaction.DisposedById, orgId, languageTemplateId, "ITEMS.DISPOSAL.DISPOSED_BY");
            if (!isValidDisposedByUser)
            {
                return disposedByValidationError;
            }

            // A witness is optional, and only a supplied id is checked.
            if (tx.Transaction.WitnessId.HasValue)
            {
                var (isValidWitnessUser, witnessValidationError) = await VerifyTransactionUser(tx.Transaction.WitnessId.Value, orgId, languageTemplateId, "ITEMS.VIEW.WITNESS");
                if (!isValidWitnessUser)
                {
                    return witnessValidationError;
                }
            }

            // Upload other parts of file in cloud in parallel
            var tasks = new List<Task>();

            var medium = new MediumDisposal();
            tasks.Add(transactionUpdateHelper.UploadMedium(tx.Sigdata, userId, medium));
            tx.Transaction.MediumDisposal = medium;
            await Task.WhenAll(tasks);

            // The signature upload is awaited before the items are changed.
            var result = SetDisposalItemDetails(items);

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            await CreateDisposalToDbs(items, tx.Transaction);

            // CreateDateTime is stamped in UTC after the Mongo and search writes and just before
            // the save; ConvertTransactionValues compares it against notAfterDate.
            tx.Transaction.CreateDateTime = DateTime.UtcNow;

            // A fresh context is opened only for the insert; CreateDisposalToDbs has already added
            // the join rows to tx.Transaction.
            using (var db = dbFactory())
            {
                db.Disposals.Add(tx.Transaction);
                await db.SaveChangesAsync();
            }

            return string.Empty;
        }

        /// <summary>
        /// Marks items Disposed with no location, custodian or full location and sets the
        /// disposition authorisation to Disposed, first in Mongo and then in search. LastLocation
        /// is not written, so the stored last location stays as it was before the disposal.
        /// </summary>
        public async Task UpdateMultipleItemsOnDisposal(long[] mongoItemIdsOfReceivedItems, long orgId)
        {
            var dispoAuthStatusId = (long)DispoAuthStatus.Disposed;
            var dispoAuthStatus = "Disposed";

            var idsOfItemsToUpdate = new BsonArray();

            foreach (var id in mongoItemIdsOfReceivedItems)
            {
                idsOfItemsToUpdate.Add(id);
            }

            var selectedItemsFilter = Builders<BsonDocument>.Filter.In("_id", idsOfItemsToUpdate);

            var changedToEachItem = Builders<BsonDocument>.Update
                .Set(nameof(ItemViewModel.StatusId), itemStatusList.Disposed)
                .Set(nameof(ItemViewModel.Status), itemStatusList.DisposedName)
                .Set(nameof(ItemViewModel.LocationId), BsonNull.Value)
                .Set(nameof(ItemViewModel.Location), BsonNull.Value)
                .Set(nameof(ItemViewModel.FullLocation), string.Empty)
                .Set(nameof(ItemViewModel.CustodianId), BsonNull.Value)
                .Set(nameof(ItemViewModel.Custodian), BsonNull.Value)
                .Set(nameof(ItemViewModel.DispositionAuthorizationStatusId), dispoAuthStatusId)
                .Set(nameof(ItemViewModel.DispositionAuthorizationStatus), dispoAuthStatus);

            await mongoFactory.GetCollection<BsonDocument>("items")
                              .UpdateManyAsync(selectedItemsFilter, changedToEachItem);

            if (elasticSearchConfig.UseElasticSearch && mongoItemIdsOfReceivedItems.Any())
            {
                var sb = new StringBuilder();
                sb.Append("ctx._source.StatusId = params.statusId;");
                sb.Append("ctx._source.Status = params.status;");
                sb.Append("ctx._source.CustodianId = params.custodianId;");
                sb.Append("ctx._source.Custodian = params.custodian;");
                sb.Append("ctx._source.CustodianLC = params.custodianLC;");
                sb.Append("ctx._source.LocationId = params.locationId;");
                sb.Append("ctx._source.Location = params.location;");
                sb.Append("ctx._source.LocationLC = params.locationLC;");
                sb.Append("ctx._source.LocationFullPath = params.locationFullPath;");
                sb.Append("ctx._source.DispositionAuthorizationStatusId = params.dispositionAuthorizationStatusId;");
                sb.Append("ctx._source.DispositionAuthorizationStatus = params.dispositionAuthorizationStatus;");

                var client = esUpdateHelper.GetESClient();
                var esParams = new Dictionary<string, object>{
                    { "statusId", itemStatusList.Disposed },
                    { "status", itemStatusList.DisposedName },
                    { "custodianId", null },
                    { "custodian", null },
                    { "custodianLC", null },
                    { "location", null },
                    { "locationId", null },
                    { "locationLC", null },
                    { "locationFullPath", "" },
                    { "dispositionAuthorizationStatusId", dispoAuthStatusId },
                    { "dispositionAuthorizationStatus", dispoAuthStatus }
                };
                var result = await esUpdateHelper.ExecuteInIterations(client, mongoItemIdsOfReceivedItems, sb.ToString(), orgId, esParams);

                if (!result.IsValid)
                {
                    throw new Exception("Error updating items in elastic search", result.OriginalException);
                }
            }
        }

        /// <summary>
        /// Applies the disposal to the view models in memory. Returns null, since
        /// UpdateLocationInfo never fails when no location is required.
        /// </summary>
        private string SetDisposalItemDetails(List<ItemViewModel> items)
        {
            foreach (var item in items)
            {
                item.StatusId = itemStatusList.Disposed;
                item.Status = itemStatusList.DisposedName;

                item.CustodianId = null;
                item.Custodian = null;

                var locationResult = UpdateLocationInfo(item, false);

                if (!string.IsNullOrWhiteSpace(locationResult))
                {
                    return locationResult;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a DisposalItem row for each item, where Single throws for an item missing from SQL,
        /// then runs the disposal updates in Count / 4 batches once there are more than 100 ids.
        /// </summary>
        public async Task CreateDisposalToDbs(List<ItemViewModel> items, Disposal disposal)
        {
            // Save to sql, set mongo id on sql item.
            var mongoItemIdsOfReceivedItems = items.Select(i => i.Id).ToList();

            var sqlToMongoIdReferenceForReceivedItems = await itemHelper.GetItemIdsFromMongoIds(mongoItemIdsOfReceivedItems);

            foreach (var item in items)
            {
                var primaryKeyOfTheItemId = sqlToMongoIdReferenceForReceivedItems.Single(i => i.Item_Id == item.Id);

                lock (disposal)
                {
                    disposal.ItemIds.Add(new DisposalItem { ItemId = primaryKeyOfTheItemId.Id });
                }
            }

            var tasks = new List<Task>();
            var esClient = elasticSearchConfig.UseElasticSearch ? esUpdateHelper.GetESClient() : null;

            foreach (var mongoItemIds in mongoItemIdsOfReceivedItems.Split(mongoItemIdsOfReceivedItems.Count > 100 ? mongoItemIdsOfReceivedItems.Count / 4 : mongoItemIdsOfReceivedItems.Count))
            {
                tasks.Add(UpdateMultipleItemsOnDisposal(mongoItemIds.ToArray(), disposal.OrganizationId));
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Fills the display fields from the latest check-out for an Out item, or from the latest
        /// disposal for a Disposed item; other statuses return without a query. The latest is the
        /// one with the highest Id, among those created at or before notAfterDate when that is
        /// given. Example: with check-outs 10 and 12, where 12 was created after notAfterDate,
        /// check-out 10 is shown.
        /// </summary>
        public void ConvertTransactionValues(IItemVMTransactionsInfo item, DateTimeOffset? notAfterDate = null)
        {
            if (item.StatusId != itemStatusList.Out && item.StatusId != itemStatusList.Disposed)
                return;

            using (var _db = dbFactory())
            {
                // Loads the SQL item with its check-outs and their reasons, and its disposals with
                // method, disposer and witness. SingleOrDefault throws if two rows share the Mongo
                // id and gives null when none does.
                var itemWithTransactions = _db.ItemIds
                    .Include(x => x.CheckOuts)
                    .ThenInclude(x => x.CheckOut)
                    .ThenInclude(x => x.Reason)
                    .Include(x => x.Disposals)
                    .ThenInclude(x => x.Disposal)
                    .ThenInclude(x => x.Method)
                    .Include(x => x.Disposals)
                    .ThenInclude(x => x.Disposal)
                    .ThenInclude(x => x.DisposedBy)
                    .Include(x => x.Disposals)
                    .ThenInclude(x => x.Disposal)
                    .ThenInclude(x => x.Witness)
                    .Where(i => i.Item_Id == item.Id).SingleOrDefault();

                if (itemWithTransactions != null)
                {
                    if (item.StatusId == itemStatusList.Out && itemWithTransactions.CheckOuts != null && itemWithTransactions.CheckOuts.Count > 0)
                    {
                        var checkOutActions = itemWithTransactions.CheckOuts.Select(x => x.CheckOut);

                        if (notAfterDate != null)
                        {
                            checkOutActions = checkOutActions.Where(x => x.CreateDateTime <= notAfterDate);
                        }

                        // Ordering by Id rather than Date picks the most recently inserted record.
                        var checkOut = checkOutActions.OrderByDescending(x => x.Id).FirstOrDefault();

                        if (checkOut != null)
                        {
                            // Reason and Method are loaded by the Includes and read without a null
                            // check, so each record needs one.
                            item.CheckoutReason = checkOut.Reason.Name;
                            item.CheckoutDate = checkOut.Date.UtcDateTime;
                            item.CheckoutTo = checkOut.TakenByName;
                            item.CheckoutExpectedReturnDate = checkOut.ExpectedReturnDate?.UtcDateTime;
                            item.CheckoutNotes = checkOut.Notes;
                        }
                    }
                    else if (item.StatusId == itemStatusList.Disposed && itemWithTransactions.Disposals != null && itemWithTransactions.Disposals.Count > 0)
                    {
                        var disposalActions = itemWithTransactions.Disposals.Select(x => x.Disposal);

                        if (notAfterDate != null)
                        {
                            disposalActions = disposalActions.Where(x => x.CreateDateTime <= notAfterDate);
                        }

                        var disposal = disposalActions.OrderByDescending(x => x.Id).FirstOrDefault();

                        if (disposal != null)
                        {
                            item.DisposalMethod = disposal.Method.Name;
                            item.DisposalDate = disposal.Date.UtcDateTime;
                            item.DisposalActualDisposedDate = disposal.ActualDisposedDate?.UtcDateTime;
                            item.DisposedBy = disposal.DisposedBy.Name;
                            item.DisposalNotes = disposal.Notes;
                            // The DisposalUser and Witness names use null-conditional access and
                            // end up null when those are absent.
                            item.DisposalUser = disposal.DisposalUser?.Name;
                            item.Witness = disposal.Witness?.Name;
                        }
                    }
                }
            }
        }
    }
}
