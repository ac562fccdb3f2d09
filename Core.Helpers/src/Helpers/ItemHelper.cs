/*
 * Keeps item data consistent across MongoDB ("items", "cases" and "itemHistory" collections), the
 * Elasticsearch item and case indexes, and the SQL TrackerContext. Parent/child links are written
 * onto the child, pushed into the parent's ChildItems list and mirrored to ES. Extra barcodes are
 * validated for length and duplicates, then kept in step between SQL BarcodeItems rows and the
 * item's Barcodes array. Disposition authorization changes are written to Mongo, then ES, then the
 * item view-model cache is invalidated. The permission-checked getters return an item to admins
 * and to its submitter, and to others only when no owner restriction applies. Office locations are
 * cached for one organization at a time to build slash-separated location paths.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AutoMapper;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Models.Auth;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.Enums;
using Core.Helpers.ErrorHelpers;
using Core.Helpers.Extensions;
using Core.Helpers.FieldsSettings;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Mongo;
using Core.Helpers.Permissions;
using Core.Helpers.Tasks;
using Core.Helpers.Translations;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using Nest;
using static System.String;



namespace Core.Helpers.Helpers
{
    public partial class ItemHelper : IItemHelper
    {
        /// <summary>
        /// Upper bound on an extra barcode's length; PrecheckExtraBarcodeLength rejects longer
        /// values and shows only their first 47 characters.
        /// </summary>
        public const int MaxExtraBarcodeLength = 50;
        public const long MinLegitId = 1;

        private readonly IMongoFactory mongoFactory;
        private readonly IMapper mapper;
        private readonly IEsUpdateHelper<ItemViewModelES> itemEsUpdateHelper;
        private readonly IEsUpdateHelper<CaseViewModelES> caseEsUpdateHelper;
        private readonly IMongoItemHandler mongoItemHandler;
        /// <summary>
        /// Each method that calls this factory wraps the new TrackerContext in its own using block,
        /// so no SQL context outlives the method that created it.
        /// </summary>
        private readonly Func<TrackerContext> dbFactory;
        private readonly IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper;
        private readonly ITasksHelper tasksHelper;
        private readonly ITranslationsHelperBase translationsHelperBase;
        private readonly IElasticSearchConfig elasticSearchConfig;
        /// <summary>
        /// Supplies the In and Out status ids that the location-path and barcode-scan methods
        /// compare against an item's StatusId.
        /// </summary>
        private readonly IItemStatusList statusHelper;
        private readonly ICaseLevelPermissionsHelper caseLevelPermissionsHelper;
        private readonly IPermissionsHelper permissionsHelper;
        /// <summary>
        /// Used to invalidate cached item view models after disposition changes and to resolve
        /// disposition status objects and action names by id.
        /// </summary>
        private readonly IDataCache dataCache;

        /// <summary>
        /// Longest description kept in ConvertToMiniItems; a longer one is cut to 18 characters
        /// plus "...", which gives exactly 21.
        /// </summary>
        private const int MaxMiniItemDescriptionLength = 21;

        public ItemHelper(
            IMongoFactory mongoFactory,
            IMapper mapper,
            IEsUpdateHelper<ItemViewModelES> itemEsUpdateHelper,
            IEsUpdateHelper<CaseViewModelES> caseEsUpdateHelper,
            IMongoItemHandler mongoItemHandler,
            Func<TrackerContext> dbFactory,
            IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper,
            ITasksHelper tasksHelper,
            ITranslationsHelperBase translationsHelperBase, 
            IElasticSearchConfig elasticSearchConfig,
            IItemStatusList itemStatusList,
            ICaseLevelPermissionsHelper caseLevelPermissionsHelper,
            IPermissionsHelper permissionsHelper,
            IDataCache dataCache
        )
        {
            this.mongoFactory = mongoFactory;
            this.mapper = mapper;
            this.itemEsUpdateHelper = itemEsUpdateHelper;
            this.caseEsUpdateHelper = caseEsUpdateHelper;
            this.mongoItemHandler = mongoItemHandler;
            this.dbFactory = dbFactory;
            this.organizationFieldsSettingsHelper = organizationFieldsSettingsHelper;
            this.tasksHelper = tasksHelper;
            this.translationsHelperBase = translationsHelperBase;
            this.elasticSearchConfig = elasticSearchConfig;
            // The injected IItemStatusList is stored under the name statusHelper, which is how the
            // rest of the class refers to it.
            statusHelper = itemStatusList;
            this.caseLevelPermissionsHelper = caseLevelPermissionsHelper;
            this.permissionsHelper = permissionsHelper;
            this.dataCache = dataCache;
        }

        /// <summary>
        /// The dotted id is converted with ToNestedSection and then to a BSON document because
        /// SequentialCaseId is stored and compared in that nested form. The match is scoped to one
        /// primary case. Returns null when nothing matches.
        /// </summary>
        public async Task<ItemViewModel> GetItemFromMongoBySequentialCaseId(string sequentialCaseId, long caseId, long officeId, long orgId)
        {
            var filters = new List<FilterDefinition<BsonDocument>>();

            var itemsFilter = Builders<BsonDocument>.Filter;
            filters.Add(itemsFilter.Eq("SequentialCaseId", sequentialCaseId.ToNestedSection().ToBsonDocument()));
            filters.Add(itemsFilter.Eq("PrimaryCaseId", caseId));

            var item = await mongoItemHandler.GetItemVm(filters, orgId);

            if (item is null)
                return null;

            return item;
        }
        #region Add Parent Child Relationships

        /// <summary>
        /// Drops the last dot-separated section: "5.2.1" gives "5.2" and "5.2" gives "5". A
        /// top-level id such as "5" has no parent and returns null.
        /// </summary>
        public string GetParentSequentialCaseId(string childSequentialCaseId)
        {
            var nestedSequentialCaseId = childSequentialCaseId.Split('.');

            if (nestedSequentialCaseId.Length == 1)
                return null;

            var resultArray = nestedSequentialCaseId.Take(nestedSequentialCaseId.Length - 1).ToArray();
            return String.Join(".", resultArray);
        }

        /// <summary>
        /// Links a newly created child to its parent. The parent is found only through the child's
        /// dotted sequential case id, and when none resolves nothing is written.
        /// </summary>
        public async Task UpdateChildParentRelationships(ItemViewModel item)
        {
            var parent = await GetParentBySequentialCaseId(item);
            if (parent != null)
            {
                await UpdateChildParentRelationships(item, parent, isNewChild: true);
            }
        }

        private async Task<ItemViewModel> GetParentBySequentialCaseId(ItemViewModel item)
        {
            var parentSequentialCaseId = GetParentSequentialCaseId(item.SequentialCaseId);
            // The parent is searched in the child's PrimaryCaseId, so a parent in a different
            // primary case is not found and the child stays unlinked.
            var parent = parentSequentialCaseId == null ? null : await this.GetItemFromMongoBySequentialCaseId(parentSequentialCaseId, item.PrimaryCaseId, item.CurrentOfficeId, item.CreatingOrgId);
            return parent;
        }

        /// <summary>
        /// Writes the parent's id, description and numbers onto the child document, then pushes
        /// them to the child's ES document.
        /// </summary>
        private async Task<BsonDocument> UpdateChildParentRelationships(ItemViewModel child, ItemViewModel parent, bool isNewChild = true)
        {
            // update the child
            var findChildFilter =  new BsonDocument("_id", child.Id);
            // These four parent fields are denormalised onto the child so that lists and searches
            // can show the parent without loading it.
            UpdateDefinition<BsonDocument> addParentInfoUpdate = Builders<BsonDocument>.Update
                .Set("ParentItemId", parent.Id)
                .Set("ParentItemDescription", parent.Description)
                .Set("ParentSequentialOrgId", parent.SequentialOrgId)
                .Set("ParentCreatingOrgId", parent.CreatingOrgId);
            // ReturnDocument.After makes the driver return the child as it is after the update;
            // the result is null when no item has the child's id.
            var updatedItemBson = await mongoFactory.GetCollection<BsonDocument>("items").FindOneAndUpdateAsync(findChildFilter, addParentInfoUpdate, new FindOneAndUpdateOptions<BsonDocument, BsonDocument> { ReturnDocument = ReturnDocument.After });

            // Only a new child is pushed into the parent's ChildItems list and counted. When an
            // existing child is refreshed from UpdateChildFromParentInfo, the parent's list is
            // left as it is.
            if (isNewChild)
            {
                // AddNewChildItemToParent reads ParentItemId from the child to find the parent, so
                // it must be set before that call.
                child.ParentItemId = parent.Id;
                await AddNewChildItemToParent(child);
            }

            // update the parent fields of the child in elastic search
            await itemEsUpdateHelper.UpdatePartialDocAsync(child.Id, new
            {
                ParentItemId = parent.Id,
                ParentCreatingOrgId = parent.CreatingOrgId,
                ParentItemDescription = parent.Description,
                ParentSequentialOrgId = parent.SequentialOrgId
            });
            
            return updatedItemBson;
        }

        /// <summary>
        /// Refreshes the parent fields on one existing child. The child is loaded through
        /// GetItemViewModel, so a child the user may not see yields null and nothing is updated.
        /// </summary>
        public async Task<BsonDocument> UpdateChildFromParentInfo(ChildItemViewModel child, ItemViewModel parent, long orgId, long officeId, long userId, bool hasAdminAccess)
        {
            var childItemVm = await  GetItemViewModel(child.Id, orgId, officeId, userId, hasAdminAccess);
            if (childItemVm != null)
            {
                return await UpdateChildParentRelationships(childItemVm, parent, isNewChild: false);
            }
            return null;
        }

        public async Task AddNewChildItemToParent(ItemViewModel child)
        {
            // update mongo parent
            var findParentFilter = new BsonDocument("_id", child.ParentItemId);
            var items = mongoFactory.GetCollection<BsonDocument>("items");
            // SingleAsync throws when the parent id matches no document, and AsInt32 below throws
            // when ChildItemsAmount is missing or not an Int32.
            var currentChildItemsAmount = await items.Find(findParentFilter).Project(x => x["ChildItemsAmount"]).SingleAsync();
            // The count is written as the read value plus one rather than with Inc, and the same
            // computed value is sent to ES below so both stores agree. For example 2 existing
            // children becomes 3.
            var childItemsListUpdate = Builders<BsonDocument>.Update
                .Set("ChildItemsAmount", currentChildItemsAmount.AsInt32 + 1)
                .Push("ChildItems", child.AsReference());
            // The child is appended as its AsReference form, the shape the parent's ChildItems
            // array holds.
            await items.FindOneAndUpdateAsync(findParentFilter, childItemsListUpdate);

            // The ES parent document gets the same new count and, in the next call, the same
            // reference appended to its ChildItems list.
            await itemEsUpdateHelper.UpdatePartialDocAsync(child.ParentItemId.Value, new { ChildItemsAmount = currentChildItemsAmount.AsInt32 + 1 });
            await itemEsUpdateHelper.InsertObjectToListAsync(child.ParentItemId.Value, "ChildItems", child.AsReference());
        }

        #endregion

        #region Add Remove Case Item Entry

        /// <summary>
        /// Adds one SQL CaseItems row linking an item to a case within an organization and saves it
        /// immediately.
        /// </summary>
        public async Task AddCaseItemEntry(long caseId, long itemId, long orgId)
        {
            using (var db = dbFactory())
            {
                db.CaseItems.Add(new CaseItem
                {
                    ItemId = itemId,
                    CaseId = caseId,
                    OrganizationId = orgId
                });

                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// All rows are added to one context and written by a single SaveChangesAsync, so either
        /// every link is saved or, when saving fails, none is. An empty list saves nothing.
        /// </summary>
        public async Task AddCaseItemEntries(long caseId, IEnumerable<long> itemIds, long orgId)
        {
            using (var db = dbFactory())
            {
                foreach (var itemId in itemIds)
                {
                    db.CaseItems.Add(new CaseItem
                    {
                        ItemId = itemId,
                        CaseId = caseId,
                        OrganizationId = orgId
                    });
                }
                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Removes the link for one item and case in the organization. When no such row exists, the
        /// save below runs with no changes and nothing fails.
        /// </summary>
        public async Task RemoveCaseItemEntry(long caseId, long itemId, long orgId)
        {
            using (var db = dbFactory())
            {
                var caseItemEntry = db.CaseItems.FirstOrDefault(c => c.OrganizationId == orgId && c.CaseId == caseId && c.ItemId == itemId);
                if (caseItemEntry != null)
                {
                    db.CaseItems.Remove(caseItemEntry);
                }

                await db.SaveChangesAsync();
            }
        }

        public async Task RemoveCaseItemEntries(long caseId, List<long> itemIds, long orgId)
        {
            using (var db = dbFactory())
            {
                // Deletes every link in this case and organization whose ItemId is in the list;
                // ids with no row are ignored.
                db.CaseItems.RemoveRange(db.CaseItems.Where(c => c.OrganizationId == orgId && c.CaseId == caseId && itemIds.Contains(c.ItemId)));

                await db.SaveChangesAsync();
            }
        }


        #endregion        

        #region Add Note

        /// <summary>
        /// The four flags and callbacks pair up: with doUpdateES the note is sent to ES directly,
        /// otherwise CacheItemNote records it; with doAddHistory a history entry is written,
        /// otherwise CacheItemHistory receives the item. CacheItemsNotesAmount is called once per
        /// case when ES is not updated directly.
        /// </summary>
        public async Task AddNoteToItem(long itemId, long noteId, long orgId, long userId, Action<long, long> CacheItemNote, Action<long> CacheItemsNotesAmount, Action<long, BsonDocument> CacheItemHistory, bool doUpdateES = false, bool doAddHistory = false)
        {
            // The note id is added to the Mongo item first, so the item reloaded below already
            // contains it.
            await mongoItemHandler.AddNoteToItem(itemId, noteId);

            if (doUpdateES)
            {
                itemEsUpdateHelper.AddNote(itemId, noteId);
            }
            else
                CacheItemNote(itemId, noteId);

            // The item is reloaded after the note is added so the history snapshot, and its Cases
            // list, reflect the stored document.
            var itemBson = await mongoItemHandler.GetItemBson(itemId, orgId, OrgFilterType.BothOnly);

            if (doAddHistory)
                await mongoItemHandler.AddItemHistory(itemBson, userId, HistoryType.Update, orgId);
            else
                CacheItemHistory(itemId, itemBson);

            // update anny case that this item may live in 
            var itemCasesBson = itemBson.GetValue("Cases");
            // Items that belong to no case skip the case updates entirely.
            if (itemCasesBson != null && !itemCasesBson.IsBsonNull && itemCasesBson.IsBsonArray)
            {
                // Case ids are read with AsInt64, so every element of Cases must be stored as a
                // 64-bit integer or this throws.
                var itemCaseIds = itemCasesBson.AsBsonArray.Select(i => i.AsInt64).ToList();
                // The case update is limited to the caller's organization in addition to the ids,
                // and all matching cases get ItemsNotesAmount raised by one in a single
                // UpdateMany.
                var filter = Builders<BsonDocument>.Filter.Eq("OrganizationId", orgId) & Builders<BsonDocument>.Filter.In("_id", itemCaseIds);
                var casesUpdate = Builders<BsonDocument>.Update
                .Inc("ItemsNotesAmount", 1);
                var mongoCases = mongoFactory.GetCollection<BsonDocument>("cases");
                await mongoCases.UpdateManyAsync(filter, casesUpdate);
                // ES or the cache is told about each case separately, mirroring the one-step
                // increment made in Mongo.
                foreach(var itemCaseId in itemCaseIds)
                {
                    if (doUpdateES)
                    {
                        caseEsUpdateHelper.IncrementValue(itemCaseId, "ItemsNotesAmount", 1);
                    }
                    else
                        CacheItemsNotesAmount(itemCaseId);
                }                
            }
        }
        #endregion

        #region UpdateItem

        /// <summary>
        /// Accepts 1 to 999999999 inclusive: 0 and 1000000000 are rejected.
        /// </summary>
        public bool IsSequentialOrgIdInRange(long updatedSequentialOrgId)
        {
            var valid = false;
            if (updatedSequentialOrgId >= 1 && updatedSequentialOrgId <= 999999999)
            {
                valid = true;
            }

            return valid;
        }

        /// <summary>
        /// A blank id returns false. Every dot-separated section must parse as a whole number in
        /// range, so "3.12" is valid while "0.1" and "1..2" are not, the empty middle section
        /// failing TryParse.
        /// </summary>
        public bool IsSequentialCaseIdInRange(string caseId)
        {
            var valid = false;
            if (!IsNullOrWhiteSpace(caseId))
            {
                valid = true;
                var splittedCaseId = caseId.Split('.');
                if (!splittedCaseId.Any())
                {
                    valid = false;
                }
                foreach (var tempCaseId in splittedCaseId)
                {
                    // Each dot-separated section must be a number in 1 to 999999999, so a
                    // non-numeric section such as "1.a" is not valid.
                    if (!long.TryParse(tempCaseId, out var caseIdNumber) || caseIdNumber < 1 || caseIdNumber > 999999999)
                    {
                        valid = false;
                        break;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// An item can be both a parent and a child, in which case its children get its new
        /// description and number and its own entry in its parent's list is updated too.
        /// </summary>
        public async Task UpdateAnyChildOrParentItemMongo(ItemViewModel updatedItem)
        {
            // A positive ChildItemsAmount marks the item as a parent; the child lists themselves
            // are not read here.
            var isParent = updatedItem.ChildItemsAmount > 0;
            var isChild = updatedItem.ParentItemId.HasValue;

            if (isParent)
            {
                await UpdateAllChildItemsMongo(updatedItem.Id, updatedItem.SequentialOrgId, updatedItem.Description);
            }
            if (isChild)
            {
                await UpdateParentItemForThisChildMongo(updatedItem.Id, updatedItem.Description, updatedItem.SequentialOrgId, updatedItem.ParentItemId.Value);
            }
        }

        /// <summary>
        /// Same as the view-model overload but reads straight from BSON: ChildItemsAmount must be
        /// Int32, _id and SequentialOrgId Int64 and Description a string, or the As* accessors
        /// throw.
        /// </summary>
        public async Task UpdateAnyChildOrParentItemMongo(BsonDocument updatedItem)
        {
            var isParent = updatedItem["ChildItemsAmount"].AsInt32 > 0;
            var parentId = updatedItem["ParentItemId"].AsNullableInt64;
            var itemId = updatedItem["_id"].AsInt64;
            var seqOrgId = updatedItem["SequentialOrgId"].AsInt64;
            var description = updatedItem["Description"].AsString;

            if (isParent)
            {
                await UpdateAllChildItemsMongo(itemId, seqOrgId, description);
            }
            if (parentId != null)
            {
                await UpdateParentItemForThisChildMongo(itemId, description, seqOrgId, parentId.Value);
            }
        }

        /// <summary>
        /// ES counterpart of the Mongo propagation: children are updated by query and the parent's
        /// ChildItems list is rebuilt from Mongo and sent to ES.
        /// </summary>
        public async Task UpdateAnyChildOrParentItemEs(BsonDocument updatedItem)
        {
            var isParent = updatedItem["ChildItemsAmount"].AsInt32 > 0;
            var isChild = updatedItem["ParentItemId"].AsNullableInt64 != null;

            if (isParent)
            {
                await UpdateAllChildItemsEs(updatedItem, updatedItem["CreatingOrgId"].AsInt64);
            }
            if (isChild)
            {
                await UpdateParentItemForThisChildEs(updatedItem);
            }
        }

        /** Dispo Auth changes Logic **/

        public async Task<string> SetDispoAuthAction(DispoAuthItemActionsView itemActions, long orgId, long officeId, long userId, bool hasAdminAccess, Func<DispoAuthItemActionsView, long, long, long, BsonDocument, Task> addNotes)
        {
            // The tuple carries an error message in Item1 and, when there is none, the
            // permission-checked item BSON in Item2 for the steps below.
            var validationError = await ValidateItemActions(itemActions, orgId, officeId, userId, hasAdminAccess);
            // Nothing is written unless validation produced no message.
            if (IsNullOrWhiteSpace(validationError.Item1))
            {
                // Add notes
                await addNotes(itemActions, orgId, officeId, userId, validationError.Item2);

                // Update Mongo and ES item
                await UpdateItemDispoAuthInMongo(itemActions, validationError.Item2, userId, orgId);
                await UpdateItemDispoAuthInES(itemActions);

                // The cached view model is dropped last, after Mongo and ES hold the new values,
                // so the next read rebuilds it from the updated data.
                await dataCache.InvalidateItemViewModel(itemActions.ItemId);
            }

            // Null on success, otherwise the first validation message.
            return validationError.Item1;
        }

        private async Task<(string, BsonDocument)> ValidateItemActions(DispoAuthItemActionsView itemActions, long orgId, long officeId, long userId, bool hasAdminAccess)
        {
            using (var db = dbFactory())
            {
                // Object validations
                if (itemActions == null)
                {
                    return ("Item Actions object is empty", null);
                }

                // SQL Server validations
                var taskItem = await db.Tsks.Where(t => t.OrganizationId == orgId).SingleOrDefaultAsync(t => t.Id == itemActions.TaskId);
                // The task is looked up inside the caller's organization only, so a task id from
                // another organization reports "Task not found".
                if (taskItem == null)
                {
                    return ("Task not found", null);
                }

                if (itemActions.ItemId < 1)
                {
                    return ("Please provide Item Id", null);
                }
                if (itemActions.ActionId < 1)
                {
                    return ("Please provide Action Id", null);
                }
                // SecondaryActionId is nullable: a null value makes the lifted comparison false,
                // so a missing secondary action passes here and only a present value is checked
                // for existence below.
                if (itemActions.SecondaryActionId < 1)
                {
                    return ("Please provide Secondary Action Id", null);
                }

                // The action ids are checked against the SQL lookup tables, without an
                // organization filter.
                if (!db.DispositionAuthorizationActions.Any(a => a.Id == itemActions.ActionId))
                {
                    return ("Dispo Auth Action not found", null);
                }
                if (itemActions.SecondaryActionId.HasValue && !db.DispositionAuthorizationSecondaryActions.Any(a => a.Id == itemActions.SecondaryActionId))
                {
                    return ("Dispo Auth Secondary Action not found", null);
                }

                // The item is fetched through the ownership check and without field-settings
                // rules, so hidden fields stay intact in the document used for history.
                var foundItem = await GetItemBson(itemActions.ItemId, orgId, officeId, userId, hasAdminAccess, applyFieldsSettingsRules: false);
                if (foundItem == null)
                {
                    return ("Item not found", null);
                }

                // A null message together with the item signals success to SetDispoAuthAction.
                return (null, foundItem);
            }
        }

        private async Task UpdateItemDispoAuthInMongo(DispoAuthItemActionsView itemActions, BsonDocument foundItem, long userId, long orgId)
        {
            // The returned item is the same one validated earlier; it is changed in memory here so
            // the history snapshot matches what is written.
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");

            var byId = Builders<BsonDocument>.Filter.Eq("_id", itemActions.ItemId);
            UpdateDefinition<BsonDocument> mongoUpdate = Builders<BsonDocument>.Update
                .Set("DispositionAuthorizationActionId", itemActions.ActionId)
                .Set("DispositionAuthorizationSecondaryActionId", itemActions.SecondaryActionId)
                .Set("DisposeAfterDate", itemActions.DisposeAfterDate);
            // The in-memory document receives the same three values as the Mongo update, since
            // AddItemHistory is given this document rather than a fresh read.
            foundItem["DispositionAuthorizationActionId"] = itemActions.ActionId;
            foundItem["DispositionAuthorizationSecondaryActionId"] = itemActions.SecondaryActionId;
            foundItem["DisposeAfterDate"] = itemActions.DisposeAfterDate;

            // The item is updated first and the history entry written afterwards; when the update
            // matches nothing, history is still added.
            await mongoItems.UpdateOneAsync(byId, mongoUpdate);
            await mongoItemHandler.AddItemHistory(foundItem, userId, HistoryType.Update, orgId);
        }

        private async Task UpdateItemDispoAuthInES(DispoAuthItemActionsView itemActions)
        {
            // Only the three disposition fields are sent, so the rest of the ES item document is
            // left unchanged.
            var esUpdate = new Dictionary<string, object>
            {
                { "DispositionAuthorizationActionId", itemActions.ActionId },
                { "DispositionAuthorizationSecondaryActionId", itemActions.SecondaryActionId },
                { "DisposeAfterDate", itemActions.DisposeAfterDate },
            };

            await itemEsUpdateHelper.UpdatePartialDocAsync(itemActions.ItemId, esUpdate);
        }


        /** End of Dispo Auth changes Logic **/
        private async Task UpdateAllChildItemsMongo(long itemId, long seqOrgId, string description)
        {
            // Every item whose ParentItemId equals this item's id receives the parent's new number
            // and description in one UpdateMany.
            FilterDefinition<BsonDocument> childItemsByParentIdFilter = Builders<BsonDocument>.Filter.Eq("ParentItemId", itemId);
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            var updateChildItem = Builders<BsonDocument>.Update
            .Set("ParentSequentialOrgId", seqOrgId)
            .Set("ParentItemDescription", description);
            await mongoItems.UpdateManyAsync(childItemsByParentIdFilter, updateChildItem);
        }
        private async Task UpdateAllChildItemsEs(BsonDocument updatedItem, long orgId)
        {
            // When ES is turned off in configuration, the method does nothing.
            if (elasticSearchConfig.UseElasticSearch)
            {
                var itemId = updatedItem["_id"].AsInt64;
                var seqOrgId = updatedItem["SequentialOrgId"].AsInt64;
                var description = updatedItem["Description"].AsString;

                var client = itemEsUpdateHelper.GetESClient();
                // The query selects children by ParentItemId within the creating organization, and
                // the script copies the two parent fields into each. MaximumDocuments caps the run
                // at 1000 documents, Conflicts.Proceed keeps version conflicts from stopping it,
                // and Refresh makes the changes searchable as soon as the call returns.
                var result = await client.UpdateByQueryAsync<ItemViewModelES>(u =>
                    u.Query(q =>
                            q.Term(s => s.ParentItemId, itemId)
                            && q.Term(s => s.CreatingOrgId, orgId))
                        .MaximumDocuments(1000)
                        .Script(sn => sn
                            .Source("ctx._source.ParentSequentialOrgId = params.elem1;ctx._source.ParentItemDescription = params.elem2")
                            .Params(v => v
                                .Add("elem1", seqOrgId)
                                .Add("elem2", description)))
                        .Conflicts(Elasticsearch.Net.Conflicts.Proceed)
                        .Refresh(true)
                    );
                // A failed response throws and carries the client's original exception, if any.
                if (!result.IsValid)
                {
                    throw new Exception("Error updating items in elastic search", result.OriginalException);
                }
            }
        }

        private async Task UpdateParentItemForThisChildMongo(long itemId, string description, long seqOrgId, long parentItemId)
        {
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");

            var parentItemFilter = Builders<BsonDocument>.Filter.Eq("_id", parentItemId);
            // FirstAsync throws when the parent item no longer exists.
            var parentItem = await mongoItems.Find(parentItemFilter).FirstAsync();
            var childItemsArrayOfParent = GetChildViewModelArrayFromParentItem(parentItem);

            // set the new desc and sequential orgId
            var childItem = childItemsArrayOfParent.Single(item => item.Id == itemId);
            // Single above throws unless the child appears exactly once in the parent's list; the
            // entry is then changed on the mapped copy.
            childItem.Description = description;
            childItem.SequentialOrgId = seqOrgId;

            // The whole ChildItems array is replaced by the mapped list, so every entry is
            // rewritten in its view-model form.
            var childItemsUpdate = Builders<BsonDocument>.Update
                .Set("ChildItems", childItemsArrayOfParent);
            await mongoItems.UpdateOneAsync(parentItemFilter, childItemsUpdate);
        }

        public async Task UpdateItemTagsForESandMongo(BsonDocument updatedItem)
        {
            // update mongo items
            var itemId = updatedItem["_id"].AsInt64;
            var itemFilter = Builders<BsonDocument>.Filter.Eq("_id", itemId);
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            // AsBsonArray and AsInt32 throw when Tags or TagsAmount are missing or of another
            // type.
            var tags = updatedItem["Tags"].AsBsonArray;
            var tagAmount = updatedItem["TagsAmount"].AsInt32;

            var itemToUpdate = Builders<BsonDocument>.Update
                .Set("Tags", tags)
                .Set("TagsAmount", tagAmount);
            await mongoItems.UpdateOneAsync(itemFilter, itemToUpdate);

            // update es items
            var esTagsUpdate = new
            {
                Tags = mapper.Map<List<TagViewModel>>(tags),
                TagsAmount = tagAmount
            };
            // ES receives the tags mapped to TagViewModel objects rather than raw BSON, together
            // with the same count.
            await itemEsUpdateHelper.UpdatePartialDocAsync(itemId, esTagsUpdate);
        }

        private async Task UpdateParentItemForThisChildEs(BsonDocument updatedItem)
        {
            var itemId = updatedItem["_id"].AsInt64;
            var seqOrgId = updatedItem["SequentialOrgId"].AsInt64;
            var description = updatedItem["Description"].AsString;
            var parentId = updatedItem["ParentItemId"].AsNullableInt64;
            // An item without a parent has no parent list to update in ES.
            if (parentId == null)
            {
                return;
            }
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");

            var parentItemFilter = Builders<BsonDocument>.Filter.Eq("_id", parentId.Value);
            // The parent's child list is read from Mongo, so it reflects whatever Mongo holds at
            // this moment; FirstAsync throws when the parent is missing.
            var parentItem = await mongoItems.Find(parentItemFilter).FirstAsync();
            var childItemsArrayOfParent = GetChildViewModelArrayFromParentItem(parentItem);

            // set the new desc and sequential orgId
            childItemsArrayOfParent.Single(item => item.Id == itemId).Description = description;
            childItemsArrayOfParent.Single(item => item.Id == itemId).SequentialOrgId = seqOrgId;

            // Only the parent's ES document is changed, with its whole ChildItems list replaced by
            // the updated copy.
            await itemEsUpdateHelper.UpdatePartialDocAsync(parentId.Value, new
            {
                ChildItems = childItemsArrayOfParent
            });
        }

        public List<ChildItemViewModel> GetChildViewModelArrayFromParentItem(BsonDocument parentItem)
        {

            // A ChildItems value of BsonNull maps to a null .NET value, which results in an empty
            // list instead of an exception.
            var childItemsValue = BsonTypeMapper.MapToDotNetValue(parentItem.GetValue("ChildItems"));
            var childItemsOfParent = childItemsValue != null ? parentItem.GetValue("ChildItems").AsBsonArray.ToList() : null;
            var childItemsArrayOfParent = new List<ChildItemViewModel>();
            if (childItemsOfParent != null)
            {
                foreach (var childItem in childItemsOfParent)
                {
                    // Each array element is mapped separately to ChildItemViewModel through
                    // AutoMapper.
                    var parsedChildItem = mapper.Map<ChildItemViewModel>(childItem);
                    childItemsArrayOfParent.Add(parsedChildItem);
                }
            }
            return childItemsArrayOfParent;
        }

        /// <summary>
        /// Loads the organization's hidden item fields and defers to the overload below.
        /// </summary>
        public async Task<bool> HasTheItemDescriptionChanged(BsonDocument itemFromDb, ItemViewModel updatedItem, long orgId)
        {
            var hiddenFields = await organizationFieldsSettingsHelper.GetHiddenFieldsAsync(FieldEntityType.Item, orgId);
            return HasTheItemDescriptionChanged(itemFromDb, updatedItem, hiddenFields);
        }

        /// <summary>
        /// A hidden Description is never reported as changed, whatever the two values are.
        /// </summary>
        public bool HasTheItemDescriptionChanged(BsonDocument itemFromDb, ItemViewModel updatedItem, HashSet<string> hiddenFields)
        {
            var retval = false;
            // item description and others will not be visible to the org in the front end
            if (hiddenFields.Contains("Description"))
            {
                return retval;
            }

            // A missing Description in the stored item counts as an empty string, so it differs
            // from a null description in the update but equals "".
            var description = itemFromDb.Contains("Description") ? itemFromDb.GetValue("Description").ToNullString() : Empty;
            retval = description != updatedItem.Description;
            return retval;
        }

        public bool HasTheItemPrimaryCaseIdChanged(BsonDocument itemFromDb, ItemViewModel updatedItem)
        {
            // The stored PrimaryCaseId is converted to Int64 and compared with the updated value.
            var primaryCaseId = itemFromDb.GetValue("PrimaryCaseId").ToInt64();
            return !(primaryCaseId == updatedItem.PrimaryCaseId);
        }

        public bool HasSequentialOrgIdChanged(BsonDocument itemFromDb, long sequentialOrgId)
        {
            var retval = false;
            // The stored value is converted with Convert.ToInt64, so an Int32 and an Int64 holding
            // the same number compare equal.
            var itemSequentialOrgId = itemFromDb.GetValue("SequentialOrgId");
            if (itemSequentialOrgId == null)
            {
                retval = true;
                return retval;
            }

            var dbSequentialOrgId = Convert.ToInt64(itemSequentialOrgId);
            if (dbSequentialOrgId != sequentialOrgId)
            {
                retval = true;
            }
            return retval;
        }

        public bool HasSequentialCaseIdChanged(BsonDocument itemFromDb, string sequentialCaseId)
        {
            var retval = false;
            // seq case Id in db has to be BSON as that is the format in the db.
            var itemSequentialCaseId = itemFromDb.GetValue("SequentialCaseId").ToNestedSection();
            // UI gives a string as the format of seqCaseId (1.1.2.3) so we convert that to a nestedSection.
            var seqCaseId = sequentialCaseId.ToNestedSection();
            // When the new id does not convert to a nested section, the method reports no change.
            if (seqCaseId != null)
            {
                if (!itemSequentialCaseId.Equals(seqCaseId))
                {
                    retval = true;
                }
            }

            return retval;
        }

        /// <summary>
        /// Loads the organization's hidden item fields and defers to the overload below.
        /// </summary>
        public async Task<bool> HaveExtraBarcodesChanged(BsonDocument itemFromDb, List<BarcodeViewModel> sourceBarcodes, long orgId)
        {
            var hiddenFields = await organizationFieldsSettingsHelper.GetHiddenFieldsAsync(FieldEntityType.Item, orgId);
            return HaveExtraBarcodesChanged(itemFromDb, sourceBarcodes, hiddenFields);
        }

        public bool HaveExtraBarcodesChanged(BsonDocument itemFromDb, List<BarcodeViewModel> sourceBarcodes, HashSet<string> hiddenFields)
        {
            var madeItWithoutChanges = false;
            if (hiddenFields.Contains("Barcodes"))
            {
                return false;
            }
            // A missing Barcodes element is treated like BsonNull, so an item with no stored
            // barcodes counts as changed only when the update brings at least one.
            var barcodesField = itemFromDb.Contains("Barcodes") ? itemFromDb["Barcodes"] : BsonNull.Value;
            if (barcodesField == BsonNull.Value)
            {
                // return true if there are extra barcodes in item sent to update
                if (sourceBarcodes.Any())
                    return true;
                return false;
            }
            // The comparison runs both ways. Every stored barcode must have a source barcode with
            // the same id and equal Value and ValueLC, and every source barcode must match a
            // stored one. For example stored {4,"A1"} against source {4,"A1"},{0,"B2"} passes the
            // first loop and fails the second, because id 0 is not stored.
            var destinationExtraBarcodes = barcodesField.AsBsonArray;
            var destinationBarcodesList = destinationExtraBarcodes.ToList();

            // SingleOrDefault throws when the source list holds two barcodes with the same id.
            foreach (var barcode in destinationBarcodesList)
            {
                var extraBarcode = sourceBarcodes.SingleOrDefault(x => x.Id == barcode.AsBsonDocument["_id"]);
                if (extraBarcode == null)
                {
                    return true;
                }
                else
                {
                    if (barcode.AsBsonDocument["Value"] != extraBarcode.Value || barcode.AsBsonDocument["ValueLC"] != extraBarcode.ValueLC)
                    {
                        return true;
                    }
                }
            }

            // The second pass catches barcodes that exist only in the source, such as new ones
            // with id 0. Value comparisons are case-sensitive.
            foreach (var extraBarcode in sourceBarcodes)
            {
                var existingDestinationBarcode = destinationExtraBarcodes.FirstOrDefault(x => x["_id"] == extraBarcode.Id);
                if (existingDestinationBarcode == null)
                {
                    return true;
                }

                if (extraBarcode.Value != existingDestinationBarcode.AsBsonDocument["Value"] || extraBarcode.ValueLC != existingDestinationBarcode.AsBsonDocument["ValueLC"])
                {
                    return true;
                }
            }

            return madeItWithoutChanges;
        }

        /// <summary>
        /// This functions is to pre-check if item has duplicates or the item length exceeds 50 characters
        /// This returns error message if the pre-check fails and return null if passes
        /// </summary>
        /// <param name="item"></param>
        /// <param name="organizationId"></param>
        /// <param name="languageTemplateId"></param>
        /// <returns></returns>
        public async Task<string> CheckExtraBarcodes(ItemViewModel item, long organizationId, long? languageTemplateId)
        {
            // A null list is replaced so the filtering below and the callers can rely on a
            // non-null Barcodes collection.
            if (item.Barcodes == null)
            {
                item.Barcodes = new List<BarcodeViewModel>();
            }

            // Blank barcodes are removed from the item itself, not only for this check, so later
            // steps such as AddExtraBarcodes never see them.
            item.Barcodes = item.Barcodes.ToList().Where(b => !IsNullOrWhiteSpace(b.Value)).ToList();

            // With no barcodes left there is nothing to check and the method returns an empty
            // string.
            if (item.Barcodes.Count > 0)
            {
                var extraBarcodeLengthResponse = PrecheckExtraBarcodeLength(item, organizationId);
                if (!IsNullOrWhiteSpace(extraBarcodeLengthResponse))
                {
                    return extraBarcodeLengthResponse;
                }

                // No stored barcodes are passed, so every barcode is checked against the
                // organization as a new value.
                var extraBarcodeDuplicated = await PreCheckForDuplicateExtraBarcodes(organizationId, languageTemplateId, item.Barcodes);
                if (!IsNullOrWhiteSpace(extraBarcodeDuplicated))
                {
                    return extraBarcodeDuplicated;
                }
            }

            // Success is reported as an empty string, which the caller tests with
            // IsNullOrWhiteSpace.
            return Empty;
        }

        /// <summary>
        /// This function is to add extra barcodes and return the success result.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="organizationId"></param>
        /// <param name="languageTemplateId"></param>
        /// <returns></returns>
        public async Task AddExtraBarcodes(ItemViewModel item, long organizationId, long? languageTemplateId)
        {
            // Expects the barcodes already filtered by CheckExtraBarcodes; a barcode with a null
            // Value would throw at Trim below.
            if (item.Barcodes == null || item.Barcodes.Count == 0)
            {
                return;
            }

            var newBarcodesAmount = 0;

            using (var db = dbFactory())
            {
                foreach (var extraBarcode in item.Barcodes)
                {
                    // The stored value is trimmed and its lower-case form kept in ValueLC, the
                    // field the duplicate search matches on.
                    var extraBarcodeValue = extraBarcode.Value.Trim();
                    var extraBarcodeValueLC = extraBarcodeValue.ToLower();

                    // Every new barcode is given the first BarcodeTypes row found.
                    var firstBarcodeType = await db.BarcodeTypes.FirstOrDefaultAsync();
                    var newDbBarcode = new BarcodeItem
                    {
                        EntityId = item.Id,
                        Value = extraBarcodeValue,
                        BarcodeType = firstBarcodeType,
                        OrganizationId = item.CreatingOrgId
                    };

                    // EntityId and Value are given as the identifying fields, and the entity is
                    // passed by ref so the tracked row, with its Id, is what the lines below read
                    // after saving.
                    db.BarcodeItems.AddOrUpdate(ref newDbBarcode, x => new { x.EntityId, x.Value });
                    await db.SaveChangesAsync();

                    // Saving per barcode gives each one its SQL Id, which is copied into the view
                    // model together with the normalised values.
                    extraBarcode.Id = newDbBarcode.Id;
                    extraBarcode.Value = extraBarcodeValue;
                    extraBarcode.ValueLC = extraBarcodeValueLC;
                    extraBarcode.EntityId = item.Id;
                    extraBarcode.BarcodeTypeId = newDbBarcode.BarcodeTypeId;

                    newBarcodesAmount++;
                }
            }

            // The count is the number of barcodes processed in this call and replaces any previous
            // BarcodesAmount.
            item.BarcodesAmount = newBarcodesAmount;
        }

        /// <summary>
        /// This functions is to pre-check if item has duplicates or the item length exceeds 50 characters
        /// This returns error message if the pre-check fails and return null if passes
        /// </summary>
        /// <param name="organizationId"></param>
        /// <param name="languageTemplateId"></param>
        /// <param name="item"></param>
        /// <param name="destinationBarcodes"></param>
        /// <returns></returns>
        public async Task<string> PreCheckForExtraBarcodes(long organizationId, long? languageTemplateId, ItemViewModel item, BsonArray destinationBarcodes = null)
        {
            // Update-time counterpart of CheckExtraBarcodes: it also removes blank barcodes from
            // the item and runs the same two checks, but can skip stored barcodes whose value has
            // not changed.
            if (item.Barcodes == null)
            {
                item.Barcodes = new List<BarcodeViewModel>();
            }

            // Blank entries are removed from the item's own list before the checks.
            item.Barcodes = item.Barcodes.ToList().Where(b => !IsNullOrWhiteSpace(b.Value)).ToList();

            var extraBarcodeLengthResponse = PrecheckExtraBarcodeLength(item, organizationId);

            if (!IsNullOrWhiteSpace(extraBarcodeLengthResponse))
            {
                return extraBarcodeLengthResponse;
            }

            // destinationBarcodes, when given, lets unchanged stored barcodes pass the
            // organization-wide search.
            var duplicateResult = await PreCheckForDuplicateExtraBarcodes(organizationId, languageTemplateId, item.Barcodes, destinationBarcodes);

            if (!IsNullOrWhiteSpace(duplicateResult))
            {
                return duplicateResult;
            }

            // Success is returned as null here, while CheckExtraBarcodes returns an empty string;
            // callers test with IsNullOrWhiteSpace.
            return null;
        }

        /// <summary>
        /// Checks if an item has duplicate barcodes within the list of BarcodeViewModel
        /// or search for the duplicate barcodes within the Organization
        /// </summary>
        /// <param name="organizationId"></param>
        /// <param name="languageTemplateId"></param>
        /// <param name="sourceBarcodes"></param>
        /// <param name="destinationBarcodes"></param>
        /// <returns></returns>
        private async Task<string> PreCheckForDuplicateExtraBarcodes(long organizationId, long? languageTemplateId, ICollection<BarcodeViewModel> sourceBarcodes, BsonArray destinationBarcodes = null)
        {
            // Collects the trimmed lower-case values that still need an organization-wide search.
            var newBarcodes = new List<string>();

            // Duplicates inside the item are reported before any database query.
            if (AnyDuplicatedExtraBarcodesInItem(sourceBarcodes))
            {
                return translationsHelperBase.GetTranslationOrKey("ITEMS.GENERAL.SOME_EXTRA_BARCODES_DUPLICATED", languageTemplateId);
            }

            // Every value is trimmed and lower-cased so it matches the ValueLC field that the
            // Mongo search uses.
            foreach (var extraBarcode in sourceBarcodes)
            {
                var extraBarcodeValueLC = extraBarcode.Value.Trim().ToLower();
                // A source barcode whose id is already stored with the same value, ignoring case
                // and surrounding spaces, is not searched, so it is never reported as clashing
                // with itself. For example stored {7,"Ab"} against source {7," ab"} is skipped.
                if (destinationBarcodes != null)
                {
                    var existingDestinationBarcode = destinationBarcodes.FirstOrDefault(b => b["_id"] == extraBarcode.Id);
                    if (existingDestinationBarcode != null && existingDestinationBarcode.AsBsonDocument["Value"].AsString.Trim().ToLower() == extraBarcodeValueLC)
                    {
                        continue;
                    }
                }

                newBarcodes.Add(extraBarcodeValueLC);
            }

            // One search covers all candidate values; the result says whether any of them is used,
            // not which.
            if (await AnyExtraBarcodesAlreadyInOrg(newBarcodes, organizationId))
            {
                string errorMessage;

                // With one candidate value the message names that value through string.Format;
                // with more, a general message is used, since the search does not say which ones
                // clash.
                if (newBarcodes.Count == 1)
                {
                    errorMessage = translationsHelperBase.GetTranslationOrKey("ITEMS.GENERAL.EXTRA_BARCODE_ALREADY_IN_USE", languageTemplateId);
                    errorMessage = string.Format(errorMessage, newBarcodes[0]);
                }
                else
                {
                    errorMessage = translationsHelperBase.GetTranslationOrKey("ITEMS.GENERAL.SOME_EXTRA_BARCODES_ALREADY_IN_USE", languageTemplateId);
                }

                return errorMessage;
            }

            return Empty;
        }

        private string PrecheckExtraBarcodeLength(ItemViewModel item, long organizationId)
        {
            foreach (var barcode in item.Barcodes)
            {
                // The first barcode longer than 50 characters stops the check. A 60-character
                // value is reported as its first 47 characters plus "...", 50 characters in all.
                if (!IsNullOrWhiteSpace(barcode.Value) && barcode.Value.Length > MaxExtraBarcodeLength)
                {
                    var tooLongMessage = translationsHelperBase.GetOrgTranslationOrEmpty("BARCODES.EXCEEDS_50_CHARACTERS", organizationId);
                    // The message comes from the organization's translation and may be empty, in
                    // which case the text starts with ": ".
                    return tooLongMessage + ": " + barcode.Value.Substring(0, 47) + "...";
                }
            }

            return null;
        }

        private bool AnyDuplicatedExtraBarcodesInItem(ICollection<BarcodeViewModel> sourceBarcodes)
        {
            // A single barcode cannot duplicate itself; an empty collection yields no groups and
            // also returns false.
            if (sourceBarcodes.Count == 1)
                return false;

            // Values are grouped after trimming and lower-casing, so " AB" and "ab" fall in the
            // same group and count as duplicates.
            return sourceBarcodes
                .GroupBy(x => x.Value.Trim().ToLower())
                .Where(group => group.Count() > 1)
                .Any();
        }

        /// <summary>
        /// Checks if any extra barcodes as an exact match
        /// are already being used in another Item in the same Organization
        /// </summary>
        /// <param name="extraBarcodesLC"></param>
        /// <param name="organizationId"></param>
        /// <returns></returns>
        private async Task<bool> AnyExtraBarcodesAlreadyInOrg(List<string> extraBarcodesLC, long organizationId)
        {
            // An empty list needs no query.
            if (!extraBarcodesLC.Any())
            {
                return false;
            }
            
            using (var db = dbFactory())
            {
                // Only active offices of the organization are searched, so items in inactive
                // offices never count as clashes.
                var officeIdsInOrg = db.Offices.Where(o => o.OrganizationId == organizationId && o.Active).Select(o => o.Id).ToList();


                // An item matches when it sits in one of those offices and any element of its
                // Barcodes array has a ValueLC in the list.
                var filter = Builders<BsonDocument>.Filter.In("CurrentOfficeId", officeIdsInOrg) &
                             Builders<BsonDocument>.Filter.In("Barcodes.ValueLC", extraBarcodesLC);
                
                var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
                var anyItemsWithExtraBarcodes = await mongoItems.Find(filter).AnyAsync();
                return anyItemsWithExtraBarcodes;
            }
        }

        /// <summary>
        /// Instance cache of the first barcode type; once set, it is reused for the lifetime of
        /// this helper instead of being queried again.
        /// </summary>
        BarcodeType firstBarcodeType = null;
        /// <summary>
        /// Inserts one SQL barcode row and returns the updated view model as BSON, for appending to
        /// the item's Barcodes array.
        /// </summary>
        private async Task<BsonDocument> AddNewBarcodeToSql(TrackerContext db, BarcodeViewModel extraBarcode, long entityId, long orgId)
        {
            if (firstBarcodeType == null)
                firstBarcodeType = await db.BarcodeTypes.FirstOrDefaultAsync();
            var newDbBarcode = new BarcodeItem
            {
                EntityId = entityId,
                Value = extraBarcode.Value,
                BarcodeType = firstBarcodeType,
                OrganizationId = orgId
            };
            // Saved immediately so the generated Id can be copied back to the view model before it
            // is turned into BSON.
            db.BarcodeItems.Add(newDbBarcode);
            await db.SaveChangesAsync();

            extraBarcode.Id = newDbBarcode.Id;
            extraBarcode.EntityId = entityId;
            extraBarcode.BarcodeTypeId = newDbBarcode.BarcodeTypeId;

            return extraBarcode.ToBsonDocument();
        }

        /// <summary>
        /// Brings the item's stored Barcodes array and the SQL rows in line with the barcodes in
        /// source. Only destination is changed in memory, while SQL rows are written here;
        /// persisting destination to Mongo is left to the caller.
        /// </summary>
        public async Task UpdateExtraBarcodes(ItemViewModel source, BsonDocument destination)
        {
            if (source.Barcodes == null)
            {
                source.Barcodes = new List<BarcodeViewModel>();
            }

            // A missing or null Barcodes element is replaced with an empty array so the code below
            // can treat it as one.
            if (!destination.Contains("Barcodes") || destination.GetValue("Barcodes", BsonNull.Value).IsBsonNull)
            {
                destination["Barcodes"] = new BsonArray();
            }

            var destinationBarcodes = destination["Barcodes"].AsBsonArray;

            using (var db = dbFactory())
            {
                // A copy of the array is iterated so entries can be removed while looping. A
                // stored barcode is removed when source no longer has its id or now has a blank
                // value.
                foreach (var extraBarcode in destinationBarcodes.ToList())
                {
                    var sourceBarcode = source.Barcodes.SingleOrDefault(x => x.Id == extraBarcode.AsBsonDocument["_id"]);
                    if (sourceBarcode == null || IsNullOrWhiteSpace(sourceBarcode.Value))
                    {
                        destinationBarcodes.Remove(extraBarcode);
                    }
                }

                // Blank source barcodes are skipped here; their stored entries were already
                // removed above.
                foreach (var extraBarcode in source.Barcodes)
                {
                    if (IsNullOrWhiteSpace(extraBarcode.Value))
                        continue;
                    extraBarcode.Value = extraBarcode.Value.Trim();
                    extraBarcode.ValueLC = extraBarcode.Value.ToLower();
                    // add new barcode to both SQL and mongoItem
                    if (extraBarcode.Id == 0)
                    {
                        // Id 0 marks a barcode that is not yet stored: it gets a SQL row and its
                        // BSON is appended.
                        var barcodeBson = await AddNewBarcodeToSql(db, extraBarcode, source.Id, source.CreatingOrgId);
                        destinationBarcodes.Add(barcodeBson);
                    }
                    else
                    {
                        // The SQL row must belong to this item as well as have the id, so a
                        // barcode id from another item counts as missing.
                        var dbBarcode = await db.BarcodeItems.SingleOrDefaultAsync(b => b.Id == extraBarcode.Id && b.EntityId == source.Id);
                        var mongoBarcode = destinationBarcodes.SingleOrDefault(mb => mb.AsBsonDocument["_id"] == extraBarcode.Id);

                        // Stored in the item but missing in SQL: a new SQL row is inserted and its
                        // BSON, with the new id, is appended to the array.
                        if (dbBarcode == null && mongoBarcode != null)
                        {
                            var barcodeBson = await AddNewBarcodeToSql(db, extraBarcode, source.Id, source.CreatingOrgId);
                            destinationBarcodes.Add(barcodeBson);
                        }
                        else if (dbBarcode != null && mongoBarcode == null)
                        {
                            // Present in SQL but no longer in the item's array: the SQL row is
                            // deleted.
                            db.BarcodeItems.Remove(dbBarcode);
                            await db.SaveChangesAsync();
                        }
                        else if (dbBarcode != null && mongoBarcode != null)
                        {
                            // Present in both: the SQL value and the stored Value and ValueLC are
                            // updated. When neither store has the id, nothing happens.
                            dbBarcode.Value = extraBarcode.Value;
                            await db.SaveChangesAsync();

                            mongoBarcode.AsBsonDocument["Value"] = extraBarcode.Value;
                            mongoBarcode.AsBsonDocument["ValueLC"] = extraBarcode.ValueLC;
                        }
                    }
                }
            }
            // The count is taken after all removals and additions.
            destination["BarcodesAmount"] = destinationBarcodes.Count();
        }

        /// <summary>
        /// The replace is given the expected version; when ReplaceItem reports 0 no history entry
        /// is written and 0 is returned.
        /// </summary>
        public async Task<long> UpdateItemAndAddHistoryMongo(BsonDocument doc, string version, long userId, long orgId)
        {
            var count = await mongoItemHandler.ReplaceItem(doc, orgId, version);
            if (count == 0)
            {
                return 0;
            }

            await mongoItemHandler.AddItemHistory(doc, userId, HistoryType.Update, orgId);

            return count;
        }
        /// <summary>
        /// Passes a null version to the method above.
        /// </summary>
        public async Task<long> UpdateItemAndAddHistoryMongoNoVersionCheck(BsonDocument doc, long userId, long orgId)
        {
            return await UpdateItemAndAddHistoryMongo(doc, null, userId, orgId);
        }

        public long GetLastSection(string sequentialCaseId)
        {
            // Returns the number after the last dot: "5.3" gives 3. A top-level id such as "5"
            // gives 0.
            var nestedSequentialCaseId = sequentialCaseId.Split('.');
            if (nestedSequentialCaseId.Length > 1)
            {
                try
                {
                    var lastSection = nestedSequentialCaseId.Last();
                    // A last section that is not a number, or is out of range for Int64, makes
                    // Convert throw, and the catch below turns that into 0.
                    var lastSectionAsNumber = Convert.ToInt64(lastSection);
                    return lastSectionAsNumber;
                }
                catch
                {
                    return 0;
                }
            }

            return 0;
        }

        /// <summary>
        /// An item counts as split off another exactly when it has a parent id.
        /// </summary>
        public bool IsTheItemAResultOfASplit(ItemViewModel item)
        {
            return item.ParentItemId != null;
        }

        public async Task<string> GetChildItemSequentialCaseId(ItemViewModel newItem)
        {
            // 1) get the parent item
            // 2) get the children
            // 3) get the higher number
            
            if (newItem.ParentItemId == null)

                return Empty; // implying that this item is not a child item

            // Single throws when the parent id matches no item.
            var parentItem =(await mongoFactory.GetCollection<BsonDocument>("items").FindAsync(Builders<BsonDocument>.Filter.Eq("_id", newItem.ParentItemId))).Single().ToItemViewModel();
            // A locked parent cannot receive new children; the exception carries a user-facing
            // message and the key "e.ItemIsLocked".
            if (parentItem.Locked)
                throw new FriendlyException("You are not allowed to create a child entry in a locked item.", "e.ItemIsLocked");

            // The new child's section is one past the highest last section among existing
            // children. Children "5.1" and "5.3" give last sections 1 and 3, so the result is
            // "5.4"; the first child gets "5.1". GetLastSection gives 0 for a top-level or
            // non-numeric id.
            var higherChildEntry = parentItem.ChildItems.Select(i => GetLastSection(i.SequentialCaseId)).DefaultIfEmpty().Max();
            return $"{parentItem.SequentialCaseId}.{higherChildEntry + 1}";
        }

        /// <summary>
        /// The match is confined to one primary case, so the same dotted id may be used in
        /// different cases.
        /// </summary>
        public async Task<bool> IsSequentialCaseIdAlreadyInUse(string sequentialCaseId, long primaryCaseId)
        {
            // Converted to the nested form because that is how SequentialCaseId is stored.
            var nestedSeqCaseId = sequentialCaseId.ToNestedSection();

            FilterDefinition<BsonDocument> filter = Builders<BsonDocument>.Filter.Eq("PrimaryCaseId", primaryCaseId) & Builders<BsonDocument>.Filter.Eq("SequentialCaseId", nestedSeqCaseId);
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            var bsonItemWithMatchingId = await mongoItems.Find(filter).FirstOrDefaultAsync();
            if (bsonItemWithMatchingId == null)
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Sets fieldToUpdate to the given string on every item whose fieldToFilterBy equals
        /// filterId. A blank field name on either side makes this a no-op.
        /// </summary>
        public async Task UpdateItemsFieldsByForeignKeyMongo(string fieldToFilterBy, long filterId, string fieldToUpdate, string updateValue)
        {
            if(IsNullOrWhiteSpace(fieldToFilterBy) || IsNullOrWhiteSpace(fieldToUpdate))
                return;
            FilterDefinition<BsonDocument> fieldFilter = Builders<BsonDocument>.Filter.Eq(fieldToFilterBy, filterId);
            // The value is always written as a string, whatever the field held before.
            var update = Builders<BsonDocument>.Update.Set(fieldToUpdate, updateValue);
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            await mongoItems.UpdateManyAsync(fieldFilter, update);
        }

        /// <summary>
        /// ES counterpart of the method above, run only when ES is enabled and both field names are
        /// present.
        /// </summary>
        public async Task UpdateItemsFieldsByForeignKeyES(string fieldToFilterBy, long filterId, string fieldToUpdate, string updateValue)
        {
            if (!IsNullOrWhiteSpace(fieldToFilterBy) && !IsNullOrWhiteSpace(fieldToUpdate) && elasticSearchConfig.UseElasticSearch)
            {
                var client = itemEsUpdateHelper.GetESClient();
                var sb = new StringBuilder();
                // The field name goes into the script source, while the value is passed as a
                // script parameter with the same name.
                sb.Append($"ctx._source.{fieldToUpdate} = params.{fieldToUpdate};");
                // The query is a term match on the filter field; at most 1000 documents are
                // updated, version conflicts are skipped, and the index is refreshed when the call
                // returns.
                var esResult = await client.UpdateByQueryAsync<ItemViewModelES>(u =>
                    u.Query(q => q.Term(fieldToFilterBy, filterId))
                        .MaximumDocuments(1000)
                        .Script(sn => sn
                            .Source(sb.ToString())
                            .Params(v => v
                                .Add(fieldToUpdate, updateValue)))
                        .Conflicts(Elasticsearch.Net.Conflicts.Proceed)
                        .Refresh(true)
                    );
                if (!esResult.IsValid)
                {
                    throw new Exception($"Error updating items in elastic search for {fieldToUpdate} field.");
                }
            }
        }

        public async Task<bool> AnyItemsExistedInLocation(long locationId, long officeId)
        {
            var filter = Builders<BsonDocument>.Filter;
            // The item history collection is searched rather than current items, so a location
            // counts when any item snapshot ever recorded it in this office, even if it is empty
            // now.
            var byOfficeAndLocation = filter.Eq("Item.CurrentOfficeId", officeId) & filter.Eq("Item.LocationId", locationId);
            var itemHistory = mongoFactory.GetCollection<BsonDocument>("itemHistory");
            
            var anyItemsExistedInLocation = await itemHistory.Find(byOfficeAndLocation).AnyAsync();

            return anyItemsExistedInLocation;
        }

        // cache offices Locations
        long currentOrgId = 0;
        /// <summary>
        /// Cache of the locations for the organization in currentOrgId; currentOrgId starts at 0,
        /// so the first call with any other organization id loads it.
        /// </summary>
        Dictionary<long, Location> officeLocations = new Dictionary<long, Location>();

        private void SetOfficeLocations(long organizationId)
        {
            // The cache is reloaded only when the organization changes, so location edits for the
            // same organization are seen only through UpdateLocationsList.
            if (currentOrgId != organizationId)
            {
                officeLocations = GetOfficeLocations(organizationId);
                currentOrgId = organizationId;
            }
        }
        public void AddFullLocation(ILocationModel item, long organizationId, bool anyDepth = false)
        {
            SetOfficeLocations(organizationId);
            // chopEnd is false here, so the full path is kept however long it is.
            item.Location = item.FullLocation = GetFullLocation(officeLocations, item.LocationId, anyDepth, chopEnd: false);
        }

        public void AddFullLocations(IEnumerable<ItemViewModel> items, long organizationId, bool anyDepth = false)
        {
            SetOfficeLocations(organizationId);

            foreach (var item in items)
            {
                // The default chopEnd of true applies, so paths over 100 characters are shortened
                // to their last 100 characters with "..." in front.
                item.Location = item.FullLocation = GetFullLocation(officeLocations, item.LocationId, anyDepth);
            }
        }

        public void AddFullLocationsRandomAudits(IEnumerable<ItemViewModel> items, long organizationId, bool anyDepth = false)
        {
            SetOfficeLocations(organizationId);

            foreach (var item in items)
            {
                // Items that are In get their current location; any other status gets LastLocation
                // built from LastLocationId instead.
                if (item.StatusId == statusHelper.In)
                {
                    item.Location = item.FullLocation = GetFullLocation(officeLocations, item.LocationId, anyDepth);
                }
                else
                {
                    item.LastLocation = GetFullLocation(officeLocations, item.LastLocationId, anyDepth);
                }
            }
        }

        public void AddFullLocations(IEnumerable<ItemHistory> items, long organizationId, bool anyDepth = false)
        {
            SetOfficeLocations(organizationId);

            foreach (var item in items)
            {
                // when an items is checked in, the locationId will have the location the item was checked in to
                if (item.StatusId == statusHelper.In)
                {
                    string fullLocationString;
                    // A saved LocationFullPath is preferred, so the history keeps the path as it
                    // was recorded; only when it is empty is the path rebuilt from the cached
                    // locations.
                    if (string.IsNullOrEmpty(item.LocationFullPath))
                    {
                        item.FullLocation = fullLocationString = item.Location = GetFullLocation(officeLocations, item.LocationId, anyDepth);
                    }
                    else
                    {
                        item.FullLocation = fullLocationString = item.Location = item.LocationFullPath;
                    }
                }
            }
        }

        public void AddFullLocationsKeepLocationName(IEnumerable<ItemViewModel> items, long organizationId)
        {
            SetOfficeLocations(organizationId);

            foreach (var item in items)
            {
                // Only FullLocation is set, leaving Location as it was, and long paths are
                // shortened.
                item.FullLocation = GetFullLocation(officeLocations, item.LocationId, chopEnd: true);
            }
        }

        /// <summary>
        /// Single-location form of the path builder, with the full path never shortened.
        /// </summary>
        public string GetFullLocation(long locationId, long organizationId, bool anyDepth = false)
        {
            SetOfficeLocations(organizationId);
            return GetFullLocation(officeLocations, locationId, anyDepth, chopEnd: false);
        }

        private Dictionary<long, Location> GetOfficeLocations(long organizationId)
        {
            using (var db = dbFactory())
            {
                // Loads every location of every office in the organization, whatever the office's
                // Active flag, untracked and keyed by location id.
                var officeLocations = db.Locations.Join(db.Offices.Where(o => o.OrganizationId == organizationId),
                    l => l.OfficeId, o => o.Id, (l, o) => l).AsNoTracking().ToDictionary(l => l.Id, l => l);

                return officeLocations;
            }
        }

        public void UpdateLocationsList(Location location)
        {
            // Only a location already in the cache is replaced; a new one is not added until the
            // cache is reloaded for another organization.
            if (officeLocations.ContainsKey(location.Id))
            {
                officeLocations[location.Id] = location;
            }
        }

        /// <summary>
        /// Builds the path by prepending parent names. With 1 "Bldg", 2 "Room" under 1 and 3
        /// "Shelf" under 2, location 3 gives "Bldg/Room/Shelf".
        /// </summary>
        private string GetFullLocation(Dictionary<long, Location> officeLocations, long? locationId, bool anyDepth = false, bool chopEnd = true)
        {
            // A null id or one missing from the cache gives an empty string.
            if (!locationId.HasValue || !officeLocations.ContainsKey(locationId.Value))
                return  string.Empty;

            var currentLocation = officeLocations[locationId.Value];
            var fullLocation = currentLocation.Name;
            int counter = 0;
            // With anyDepth false the bound compares counter with itself and always holds, so the
            // walk climbs until a location has no ParentId or a parent that is not loaded. With
            // anyDepth true it stops after 11 parent steps.
            while (currentLocation.ParentId.HasValue && counter <= (anyDepth ? 10 : counter))
            {
                counter++;
                if (officeLocations.ContainsKey(currentLocation.ParentId.Value))
                {
                    var parentLocation = officeLocations[currentLocation.ParentId.Value];
                    // Each parent's name goes in front of the path built so far, so the root ends
                    // up first.
                    fullLocation = parentLocation.Name + "/" + fullLocation;
                    currentLocation = parentLocation;
                }
                else
                {
                    break;
                }
            }

            // A 130-character path becomes "..." plus its last 100 characters, 103 in all, keeping
            // the end nearest the item.
            if (chopEnd && fullLocation.Length > 100)
            {
                fullLocation = "..." + fullLocation.Substring(fullLocation.Length - 100);
            }

            return fullLocation;
        }

        /// <summary>
        /// Returns the checked-in items of one office whose LocationId is in the list.
        /// </summary>
        public async Task<List<BsonDocument>> GetItemsInLocations(List<long> allLocationsMoved, long officeId)
        {
            var items = new List<BsonDocument>();

            using (var db = dbFactory())
            {

                // The status id is found by its name; Single throws unless exactly one status has
                // that name.
                var checkedInId = db.Statuses.Where(s => s.Name == "Checked In").Select(s => s.Id).Single();

                FilterDefinition<BsonDocument> doesBelongToMovedLocation = Builders<BsonDocument>.Filter.In("LocationId", allLocationsMoved)
                    & Builders<BsonDocument>.Filter.Eq("CurrentOfficeId",  officeId)
                    & Builders<BsonDocument>.Filter.Eq("StatusId", checkedInId);

                // The cursor is read batch by batch into a single list and disposed when done.
                using (var cursor = await mongoFactory.GetCollection<BsonDocument>("items")
                    .Find(doesBelongToMovedLocation)
                    .ToCursorAsync())
                {
                    while (await cursor.MoveNextAsync())
                    {
                        foreach (var foundItem in cursor.Current)
                        {
                            items.Add(foundItem);
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// A scanned barcode as the item's own GUID barcode (only when it parses as a GUID) or one
        /// of its extra barcodes, as DiscReportMethods.GetItemFromDb matches it.
        /// </summary>
        private static FilterDefinition<BsonDocument> ScannedBarcodeFilter(string barcode)
        {
            // Extra barcodes are matched on their lower-case form using the invariant culture.
            var extraBarcodeFilter = Builders<BsonDocument>.Filter.Eq("Barcodes.ValueLC", barcode?.ToLowerInvariant());
            return Guid.TryParse(barcode, out var barcodeGuid) ? Builders<BsonDocument>.Filter.Eq("Barcode", barcodeGuid) | extraBarcodeFilter : extraBarcodeFilter;
        }

        /// <summary>
        /// Resolves a scanned barcode to items. Items in the user's current office are returned
        /// first, then matching items from elsewhere that the user may see, and when nothing is
        /// found, a matching item the user cannot see is reported by name and office only.
        /// </summary>
        public async Task<ItemsScannedValueResult> GetItemsByBarcodeParam(string barcode, long orgId, long officeId, long userId, bool hasAdminAccess)
        {
            var totalRecords = 0L;

            var builder = Builders<BsonDocument>.Filter;
            // Both filters start from the organization; the office part is added later from
            // GetExtraBarcodeFilter.
            var compositeFilter = builder.Eq("CreatingOrgId", orgId);
            var compositeFilterNoOffice = compositeFilter;

            if (!IsNullOrWhiteSpace(barcode) && barcode != "00000000-0000-0000-0000-000000000000")
            {
                var barcodeOptionsFilter = ScannedBarcodeFilter(barcode);
                compositeFilter = compositeFilter & barcodeOptionsFilter;
                compositeFilterNoOffice = compositeFilterNoOffice & barcodeOptionsFilter;
            }

            // The current office supplies the BarcodeEndpoint passed to GetExtraBarcodeFilter.
            var office = await GetUserCurrentOffice(officeId);
            // The returned tuple supplies separate pieces for the office-scoped query
            // (compositeFilter), the cross-office query (notInOffice), the no-access search
            // (restricted) and the per-item re-check below (barcodes).
            var extraAndLegacyBarcodesFilter = GetExtraBarcodeFilter(orgId, office.BarcodeEndpoint, barcode);
            compositeFilter = compositeFilter & extraAndLegacyBarcodesFilter.compositeFilter;
            compositeFilterNoOffice = compositeFilterNoOffice & extraAndLegacyBarcodesFilter.notInOffice;
            // Counts this one scan rather than the number of matching items.
            totalRecords++;

            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");

            // Both queries project straight to the list view model through AutoMapper.
            var listOfItems = await mongoItems.Find(compositeFilter)
                .ProjectTo<ItemViewModelList>(mapper)
                .ToListAsync();

            var listOfItemsNotInSelectedOffice = await mongoItems.Find(compositeFilterNoOffice)
                .ProjectTo<ItemViewModelList>(mapper)
                .ToListAsync();

            // cannot see items that are restricted to some other office
            listOfItemsNotInSelectedOffice = await RemoveItemsWeDontHaveAccessTo(listOfItemsNotInSelectedOffice, orgId, userId);

            var message = Empty;
            var success = true;
            var allItems = new List<ItemViewModelList>();

            // start by adding the items in selected office
            allItems.AddRange(listOfItems);

            // Every cross-office result is added to the output below; the checks only decide
            // whether a confirmation message is produced.
            foreach (var externalItemThatIsNotCheckedOut in listOfItemsNotInSelectedOffice)
            {
                // Only items that are Out and whose CurrentOfficeId is the user's office are
                // checked again.
                if (externalItemThatIsNotCheckedOut.CurrentOfficeId == office.Id && externalItemThatIsNotCheckedOut.StatusId == statusHelper.Out)
                {
                    // check if the barcode belongs to other office in the same org
                    var officesInOrgFilter = builder.Eq("CreatingOrgId", orgId);
                    var officeIdFilter = builder.Eq("CurrentOfficeId", office.Id);
                    FilterDefinition<BsonDocument> compositeOfficeFilter;

                    if (IsNullOrWhiteSpace(barcode))
                    {
                        compositeOfficeFilter = officesInOrgFilter & officeIdFilter;
                    }
                    else
                    {
                        var barcodeOptionsFilter = ScannedBarcodeFilter(barcode);
                        compositeOfficeFilter = officesInOrgFilter & officeIdFilter & barcodeOptionsFilter;
                    }

                    // The re-check also requires the item's own _id, so it asks whether this exact
                    // item matches the office's barcode rules.
                    var extraBarcodeFilter = GetExtraBarcodeFilter(orgId, office.BarcodeEndpoint, barcode, true);
                    compositeOfficeFilter = compositeOfficeFilter & extraBarcodeFilter.barcodes & builder.Eq("_id", externalItemThatIsNotCheckedOut.Id);
                    
                    // When the re-check finds no match, the scan needs confirmation: the message
                    // is built and success turns false.
                    var itemsWithMatchingEndpoint = await mongoItems.Find(compositeOfficeFilter).AnyAsync();

                    if (!itemsWithMatchingEndpoint)
                    {
                        var fullLocation = await mongoItemHandler.GetFullLocation(externalItemThatIsNotCheckedOut.Id);
                        // The confirmation text is a template with _CONTAINER_ and _ITEM_
                        // placeholders; with several such items the message of the last one is
                        // kept.
                        message = externalItemThatIsNotCheckedOut.GenerateConfirmationMessage();
                        if (externalItemThatIsNotCheckedOut.IsForbidden)
                        {
                            message = message.Replace("_CONTAINER_", "CLP Restricted");
                        }
                        else
                        {
                            // A location over 40 characters is cut to 37 plus "...". A restricted
                            // item shows "CLP Restricted" instead and its description is not
                            // filled in.
                            message = message.Replace("_CONTAINER_", fullLocation.Length > 40 ? fullLocation.Substring(0, 37) + "..." : fullLocation);
                            message = message.Replace("_ITEM_", externalItemThatIsNotCheckedOut.FullDescriptionWithSequentialOrgId());

                        }
                        externalItemThatIsNotCheckedOut.FullLocation = fullLocation;
                        success = false;
                    }
                }

                allItems.Add(externalItemThatIsNotCheckedOut);
            }

            // Reached only when neither query returned a visible item.
            if (allItems.Count == 0)
            {
                // return items that match the barcode that the person has no access to, so that the scanner can know that it exists and show a message
                var compositeFilterNoAccessToOffice = builder.Eq("CreatingOrgId", orgId);

                var barcodeOptionsFilter = ScannedBarcodeFilter(barcode);

                // Uses the same barcode matching plus the restricted piece of the earlier tuple.
                compositeFilterNoAccessToOffice = compositeFilterNoAccessToOffice & barcodeOptionsFilter & extraAndLegacyBarcodesFilter.restricted;

                // Only items in offices where the user lacks List access are searched here.
                var userOffices = permissionsHelper.GetOfficesWithAccess(ModelType.Items, AccessType.List, orgId, userId).ToArray();
                var noAccessToOfficeFilter = builder.Nin("CurrentOfficeId", userOffices);
                compositeFilterNoAccessToOffice = compositeFilterNoAccessToOffice & noAccessToOfficeFilter;

                // For offices where the user has only owner access, items submitted by the user
                // with RestrictionApplied set, and not in one of those offices, are excluded.
                var ownerOfficesOnlyOwner = permissionsHelper.GetOfficesWithOnlyOwner(ModelType.Items, AccessType.List, orgId, userId).ToArray();
                if (ownerOfficesOnlyOwner.Any())
                {
                    var officeNotForTheOwnerFilter = builder.Nin("CurrentOfficeId", ownerOfficesOnlyOwner);
                    var bySubmitterFilter = builder.Eq("SubmittedById", userId);
                    var byOwnerAndOtherOffices = bySubmitterFilter & officeNotForTheOwnerFilter;
                    var restrictionsApplied = builder.Eq("RestrictionApplied", true);

                    var byChildOrParent = restrictionsApplied & byOwnerAndOtherOffices;
                    compositeFilterNoAccessToOffice = compositeFilterNoAccessToOffice & !byChildOrParent;
                }

                var listOfItemsNoAccessToOffice =
                    await mongoItems.Find(compositeFilterNoAccessToOffice).ToListAsync();

                listOfItemsNoAccessToOffice =
                    await RemoveItemsWeDontHaveAccessTo(listOfItemsNoAccessToOffice, orgId, userId);

                // Only the first remaining item is reported, and only when its current office can
                // be resolved.
                if (listOfItemsNoAccessToOffice.Count > 0)
                {
                    var itemCurrentOffice = GetItemCurrentOffice(listOfItemsNoAccessToOffice[0]);
                    if (itemCurrentOffice != null)
                    {
                        var itemParsedResult = mapper.Map<BsonValue, ItemViewModelList>(listOfItemsNoAccessToOffice[0]).ToConfirmationGenericModel(i => i.ShortDescription);
                        // The message names the item and its office; clearing the barcode makes
                        // Foundemptybarcodeerrormessage true in the result.
                        message = Core.Helpers.Helpers.ItemHelper.GenericItemAvailableOffice.Replace("_ITEM_", itemParsedResult).Replace("_OFFICE_", itemCurrentOffice["Name"].AsString);
                        //It's not the barcode, but it's close enough
                        barcode = string.Empty;
                        success = false;
                    }
                }
            }

            // Items holds only the visible matches; items found in the no-access search are never
            // returned, only described in ErrorMessage.
            return new ItemsScannedValueResult()
            {
                Foundemptybarcodeerrormessage = IsNullOrWhiteSpace(barcode) ? true : false,
                Items = allItems,
                Success = success,
                SuccessResultMessage = Empty,
                Barcode = barcode,
                TotalRecords = totalRecords,
                ErrorMessage = message
            };
        }

        /// <summary>
        /// A new Version is stamped before the replace, while the caller's previous version is
        /// passed for matching; with no match nothing else happens and 0 is returned.
        /// </summary>
        public async Task<long> UpdateItemWithHistoryMongo(BsonDocument itemBson, long orgId, long userId, string version)
        {
            itemBson["Version"] = Guid.NewGuid().ToString();
            var matchedCount = await mongoItemHandler.ReplaceItem(itemBson, orgId, version);
            if (matchedCount == 0) return matchedCount;

            await mongoItemHandler.AddItemHistory(itemBson, userId, HistoryType.Update, orgId);

            return matchedCount;
        }

        /// <summary>
        /// Builds id/text pairs for compact lists. Descriptions longer than 21 characters are
        /// shortened on the passed-in items themselves.
        /// </summary>
        public List<IdText> ConvertToMiniItems(List<ItemViewModel> items, long orgId)
        {
            var miniItems = new List<IdText>();
            var itemSeqOrgIdTranslation = translationsHelperBase.GetOrgTranslationOrEmpty("ITEM_SEQUENTIAL_ORG_ID", orgId);

            foreach (var item in items)
            {
                // A 30-character description becomes its first 18 characters plus "...".
                if (!IsNullOrWhiteSpace(item.Description) && item.Description.Length > MaxMiniItemDescriptionLength)
                {
                    item.Description = item.Description.Substring(0, (MaxMiniItemDescriptionLength - 3)) + "...";
                }

                // The text has the form "description - label number (category)", where the label
                // is the organization's translation and may be empty. Restricted items show "CLP
                // Restricted".
                var itemTextToShow = item.IsForbidden ? "CLP Restricted" : $"{item.Description} - {itemSeqOrgIdTranslation} {item.SequentialOrgId} ({item.Category})";

                var miniItem = new IdText
                {
                    Id = item.Id,
                    Text = itemTextToShow
                };

                miniItems.Add(miniItem);
            }

            return miniItems;

        }
        public async Task<long> GetItemTasksCount(long id, long orgId)
        {
            return await tasksHelper.GetEntityTasksCount(id, TaskAttachmentType.Item, orgId);
        }
        /// <summary>
        /// Returns one page of tasks attached to an item, with pagination details counted before
        /// paging.
        /// </summary>
        public async Task<TaskListAndPaginationInfo> GetTasks(long itemId, TasksListRequest request, long userId, long orgId)
        {
            using (var db = dbFactory())
            {
                // The attachment query already applies the closed flag, search text, task type and
                // subtype.
                var tasksQuery = tasksHelper.GetEntityTasksAttachments(db, itemId, TaskAttachmentType.Item, request.IsClosed, request.Search, orgId, request.TaskTypeId, request.TaskSubTypeId);

                // Distinct task ids, since one task can have several attachments to the item.
                var taskIds = await tasksQuery.Select(a => a.TaskId).Distinct().ToListAsync();
                var itemTasks = db.Tsks
                    .Include(a => a.TaskAttachments)
                    .Include(a => a.AssignedUsers).ThenInclude(a => a.User)
                    .Include(a => a.UserGroups).ThenInclude(x=>x.UserGroup)
                    .Include(x=>x.TaskTemplate).ThenInclude(x=>x.TaskType)
                    .Include(x=>x.TaskTemplate).ThenInclude(x=>x.TaskSubType)
                    .Where(y => taskIds.Contains(y.Id));
                // The subtype filter is applied only together with a type filter.
                if (request.TaskTypeId != null)
                {
                    itemTasks = itemTasks.Where(x => x.TaskTemplate.TaskTypeId == request.TaskTypeId);
                    if (request.TaskSubTypeId != null)
                        itemTasks = itemTasks.Where(x => x.TaskTemplate.TaskSubTypeId == request.TaskSubTypeId);
                }
                    

                // Tasks are ordered by the smallest EntityType among their attachments.
                var orderedItemTasks = itemTasks
                    .OrderBy(t => t.TaskAttachments.OrderBy(x => x.EntityType).Select(x => x.EntityType).FirstOrDefault());

                // The count runs on the filtered but unordered query, which holds the same tasks
                // as the ordered one.
                var paginationInfo = tasksHelper.GetPaginationDetails(await itemTasks.CountAsync(), request);

                var pageTasks = await tasksHelper.GetEntityTasksPage(orderedItemTasks, paginationInfo);

                // Mapping is told DetailedView is false so the list uses the short task form.
                var pageTaskViewModels = pageTasks.Select(x => mapper.Map<TaskViewModel>(x, opts => opts.Items["DetailedView"] = false)).ToList();

                return new TaskListAndPaginationInfo(paginationInfo, pageTaskViewModels);
            }
        }

        /// <summary>
        /// Each item is wrapped in BsonDocumentWithFieldRules and all histories are written in one
        /// call.
        /// </summary>
        public async Task AddItemHistoryForMultipleBsonItems(List<BsonDocument> mongoItems, long userId, HistoryType historyType, long orgId)
        {
            var fieldSettings = mongoItems.Select(x => new BsonDocumentWithFieldRules(x)).ToList();

            await mongoItemHandler.AddItemHistories(fieldSettings.Cast<IBsonDocument>().ToList(), userId, historyType, orgId);
        }

        protected string GetUserFullName(TrackerContext db, long userId)
        {
            var user = db.Users.Single(u => u.Id == userId);
            // Non-blank name parts are joined with single spaces: FirstName "A", blank MiddleName
            // and LastName "B" give "A B". Single above throws when the user does not exist.
            string fullName = (IsNullOrWhiteSpace(user.FirstName) ? Empty : user.FirstName + " ") +
                              (IsNullOrWhiteSpace(user.MiddleName) ? Empty : user.MiddleName + " ") +
                              (IsNullOrWhiteSpace(user.LastName) ? Empty : user.LastName);

            return fullName;
        }

        /// <summary>
        /// Scoped to the creating organization, so the same number may exist in another
        /// organization.
        /// </summary>
        public async Task<bool> IsSequentialOrgIdAlreadyInUse(long sequentialOrgId, long organizationId)
        {
            var filter = Builders<BsonDocument>.Filter.Eq("CreatingOrgId", organizationId) & Builders<BsonDocument>.Filter.Eq("SequentialOrgId", sequentialOrgId);
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            var bsonItemWithMatchingId = await mongoItems.Find(filter).FirstOrDefaultAsync();
            if (bsonItemWithMatchingId == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns an open cursor that the caller iterates and disposes.
        /// </summary>
        public async Task<IAsyncCursor<BsonDocument>> GetItemsCursor(FilterDefinition<BsonDocument> filter, FindOptions options = null)
        {
            var cursor = await mongoFactory.GetCollection<BsonDocument>("items")
                .Find(filter, options)
                .ToCursorAsync();

            return cursor;
        }

        public List<long> GetMongoIdsFromSqlIds(List<long> sqlItemIds)
        {
            using (var db = dbFactory())
            {
                var mongoItemIds = new List<long>();
                // Ids are queried in groups produced by Split(5000), so each SQL query carries one
                // group in its Contains list. Ids with no row are left out of the result.
                var sqlItemIdsGroups = sqlItemIds.Split(5000);
                foreach (var ids in sqlItemIdsGroups)
                {
                    mongoItemIds.AddRange(db.ItemIds.Where(i => ids.Contains(i.Id)).Select(i => i.Item_Id));
                }
                return mongoItemIds;
            }
        }

        /// <summary>
        /// Returns the full ItemId rows for the given Mongo ids, queried in groups produced by
        /// Split(5000).
        /// </summary>
        public async Task<ItemId[]> GetItemIdsFromMongoIds(List<long> mongoItemIds)
        {
            var itemIds = new List<ItemId>();
            using (var db = dbFactory())
            {
                var idBatches = mongoItemIds.Split(5000);
                foreach (var ids in idBatches)
                {
                    itemIds.AddRange(db.ItemIds.Where(i => ids.Contains(i.Item_Id)));
                }
                return itemIds.ToArray();
            }
        }

        /// <summary>
        /// Maps Mongo item ids to SQL ids through the ItemId rows; ids without a row are dropped.
        /// </summary>
        public async Task<long[]> GetSqlIdsFromMongoIds(List<long> mongoItemIds)
        {
            var itemIds = await GetItemIdsFromMongoIds(mongoItemIds);
            return itemIds.Select(i => i.Id).ToArray();
        }

        /// <summary>
        /// Runs an arbitrary update on the items collection; SetPendingDispoAuthApproval uses it.
        /// </summary>
        public async Task UpdateManyAsync(FilterDefinition<BsonDocument> filter, UpdateDefinition<BsonDocument> update)
        {
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            await mongoItems.UpdateManyAsync(filter, update);
        }

        /// <summary>
        /// Admins get the item as loaded. Others get it when they submitted it or when no owner
        /// restriction applies; otherwise null, just as when the item does not exist.
        /// </summary>
        public async Task<ItemViewModel> GetItemViewModel(long id, long orgId, long officeId, long userId, bool hasAdminAccess, bool applyFieldsSettingsRules = true)
        {
            var item = await mongoItemHandler.GetItemVm(id, orgId, applyFieldsSettingsRules);
            if (hasAdminAccess || item is null)
            {
                return item;
            }

            // The case-level permission helper is primed for the organization before any
            // restriction check.
            caseLevelPermissionsHelper.PopulateBase(orgId);
            var isNotOwner = item.SubmittedById != userId;
            // The restriction check runs only for users who did not submit the item.
            if (isNotOwner)
                isNotOwner = await caseLevelPermissionsHelper.IsIfOwnerRestrictionApplied(id, userId, officeId, ModelType.Items, AccessType.List, hasAdminAccess);
            if (isNotOwner)
            {
                return null;
            }

            return item;
        }

        /// <summary>
        /// BSON form of GetItemViewModel with the same ownership rule, loading across both
        /// organization fields.
        /// </summary>
        public async Task<BsonDocument> GetItemBson(long id, long orgId, long officeId, long userId, bool hasAdminAccess, bool applyFieldsSettingsRules = true)
        {
            // BothOnly is used here, while the list and owner methods use CreatingOrgOnly.
            var itemBson = await mongoItemHandler.GetItemBson(id, orgId, OrgFilterType.BothOnly, applyFieldsSettingsRules);
            if (hasAdminAccess || itemBson is null)
            {
                return itemBson;
            }

            caseLevelPermissionsHelper.PopulateBase(orgId);
            var isNotOwner = itemBson["SubmittedById"].AsInt64 != userId;
            if (isNotOwner)
                isNotOwner = await caseLevelPermissionsHelper.IsIfOwnerRestrictionApplied(id, userId, officeId, ModelType.Items, AccessType.List, hasAdminAccess);
            if (isNotOwner)
            {
                return null;
            }

            return itemBson;
        }

        /// <summary>
        /// An empty id array returns an empty list without querying.
        /// </summary>
        public async Task<List<BsonDocument>> GetItemsBsonList(long[] itemIds, long orgId, long officeId, long userId, bool hasAdminAccess, bool applyFieldsSettingsRules = true)
        {
            if (!itemIds.Any())
            {
                return new List<BsonDocument>();
            }

            // Only items created by the organization are loaded; the ownership rule then filters
            // each one for non-admins.
            var itemsBson = await mongoItemHandler.GetItemsBsonByIds(itemIds, orgId, OrgFilterType.CreatingOrgOnly, applyFieldsSettingsRules);
            if (hasAdminAccess)
            {
                return itemsBson;
            }

            // Same ownership rule as GetItemBson, applied to each item of the list.
            caseLevelPermissionsHelper.PopulateBase(orgId);
            var visibleItems = new List<BsonDocument>();
            foreach (var itemBson in itemsBson)
            {
                if (itemBson["SubmittedById"].AsInt64 == userId
                    || !await caseLevelPermissionsHelper.IsIfOwnerRestrictionApplied(itemBson["_id"].AsInt64, userId, officeId, ModelType.Items, AccessType.List, hasAdminAccess))
                {
                    visibleItems.Add(itemBson);
                }
            }

            return visibleItems;
        }

        /// <summary>
        /// Finds the item by its update history number, then applies the same ownership rule as
        /// GetItemViewModel.
        /// </summary>
        public async Task<ItemViewModel> GetItemByUpdateHistoryNumber(long seqUpdateOrgId, long orgId, long officeId, long userId, bool hasAdminAccess)
        {
            var item = mongoItemHandler.GetItemByUpdateHistoryNumber(seqUpdateOrgId, orgId);
            if (hasAdminAccess || item is null)
            {
                return item;
            }

            caseLevelPermissionsHelper.PopulateBase(orgId);
            var isNotOwner = item.SubmittedById != userId;
            if (isNotOwner)
                isNotOwner = await caseLevelPermissionsHelper.IsIfOwnerRestrictionApplied(item.Id, userId, officeId, ModelType.Items, AccessType.List, hasAdminAccess);
            if (isNotOwner)
            {
                return null;
            }

            return item;
        }

        /// <summary>
        /// Returns the submitter id read without field rules, or null when the item is not found in
        /// its creating organization.
        /// </summary>
        public async Task<long?> GetOwnerId(long entityId, long orgId)
        {
            var item = await mongoItemHandler.GetItemBson(entityId, orgId, OrgFilterType.CreatingOrgOnly, false);
            return item != null ? item["SubmittedById"].AsNullableInt64 : null;
        }

        /// <summary>
        /// Returns the distinct status ids among the found items, so ten items with two statuses
        /// give two values; missing ids are ignored.
        /// </summary>
        public async Task<List<long>> GetItemsStatusIdsList(IEnumerable<long> itemIds, long orgId)
        {
            var items = await mongoItemHandler.GetItemsBsonByIds(itemIds.ToArray(), orgId, OrgFilterType.CreatingOrgOnly, true);
            return items.Select(item => item["StatusId"].ToInt64()).Distinct().ToList();
        }

        /// <summary>
        /// Access is granted through List permission on the current office, or IfOwner permission
        /// when the user submitted the item; for a shared item the last home office is tried the
        /// same way.
        /// </summary>
        public async Task<bool> HasUserAccessToItemInDifferentOffice(ItemViewModel item, long orgId, long userId)
        {
            var hasItemsListOfficeAccess = permissionsHelper.HasAccess(ModelType.Items, AccessType.List, orgId, item.CurrentOfficeId, userId, false);
            // IfOwner is considered only when List access is missing and the user is the
            // submitter.
            var hasItemsIfOwnerOfficeAccess = !hasItemsListOfficeAccess && item.SubmittedById == userId && permissionsHelper.HasAccess(ModelType.Items, AccessType.IfOwner, orgId, item.CurrentOfficeId, userId, false);
            var hasItemsListOfficeAccessForSharedItem = false;
            var hasItemsIfOwnerOfficeAccessForSharedItem = false;

            // The shared-item checks run only when both CustodyOrgId and LastHomeOfficeId are set.
            if (item.CustodyOrgId.HasValue && item.LastHomeOfficeId.HasValue)
            {
                hasItemsListOfficeAccessForSharedItem = permissionsHelper.HasAccess(ModelType.Items, AccessType.List, orgId, item.LastHomeOfficeId.Value, userId, false);
                hasItemsIfOwnerOfficeAccessForSharedItem = !hasItemsListOfficeAccessForSharedItem && item.SubmittedById == userId && permissionsHelper.HasAccess(ModelType.Items, AccessType.IfOwner, orgId, item.LastHomeOfficeId.Value, userId, false);
            }

            // When no office permission applies, the item's case-level status decides: only
            // Available grants access.
            if (!hasItemsListOfficeAccess && !hasItemsIfOwnerOfficeAccess && !hasItemsListOfficeAccessForSharedItem && !hasItemsIfOwnerOfficeAccessForSharedItem)
            {
                caseLevelPermissionsHelper.PopulateBase(orgId);
                var clpStatus = await caseLevelPermissionsHelper.GetEntityCLPStatus(AccessType.List, new CLPEntityIdAndType { Id = item.Id, Type = PermissionsEntityType.Item }, userId, null, null);
                if (clpStatus != CaseLevelPermissionsHelper.EntityCLPStatus.Available)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Prefix search on the lower-case description within one office. The search text is
        /// escaped, so "a.b" becomes "^a\.b"; a blank search becomes "^" and matches every
        /// description.
        /// </summary>
        public async Task<List<TypeaheadResult<long>>> GetItemsTypeAhead(string search, long officeId, long userId, bool restrictItemsToOwner, int limit)
        {
            search = !IsNullOrWhiteSpace(search) ? search.ToLower() : Empty;
            var startingWithSearchRegEx = "^" + Regex.Escape(search);
            var bsonSearchRegEx = new BsonRegularExpression(startingWithSearchRegEx);

            var officeFilter = Builders<BsonDocument>.Filter.Eq("CurrentOfficeId", officeId);
            var regExFilter = Builders<BsonDocument>.Filter.Regex("DescriptionLC", bsonSearchRegEx);
            var compositeFilter = officeFilter & regExFilter;
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");

            if (restrictItemsToOwner)
            {
                var ownerFilter = Builders<BsonDocument>.Filter.Eq("SubmittedById", userId);
                compositeFilter &= ownerFilter;
            }

            // The hint names the compound index on CurrentOfficeId and DescriptionLC that this
            // query relies on.
            var items = await mongoItems.Find(compositeFilter, new FindOptions { Hint = "CurrentOfficeId_1_DescriptionLC_1" })
                .Limit(limit)
                .ToListAsync();

            return items.Select(i => new TypeaheadResult<long>
            {
                Id = i.GetValue("_id").AsInt64,
                Text = i.GetValue("Description", BsonNull.Value).ToNullString()
            }).ToList();
        }

        /// <summary>
        /// Prefix search on the lower-case make, escaped the same way as the description search.
        /// </summary>
        public async Task<List<string>> GetMakesTypeAhead(string search, long officeId, long userId, bool restrictItemsToOwner, int limit)
        {
            search = !IsNullOrWhiteSpace(search) ? search.ToLower() : Empty;
            var startingWithSearchRegEx = "^" + Regex.Escape(search);

            var filter = Builders<BsonDocument>.Filter.Eq("CurrentOfficeId", officeId) & Builders<BsonDocument>.Filter.Regex("MakeLC", new BsonRegularExpression(startingWithSearchRegEx));
            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");

            if (restrictItemsToOwner)
            {
                var ownerFilter = Builders<BsonDocument>.Filter.Eq("SubmittedById", userId);
                filter &= ownerFilter;
            }

            var items = await mongoItems.Find(filter).Limit(limit).ToListAsync();

            // Distinct runs after the limit, so duplicate makes among the fetched items can leave
            // fewer than limit results.
            return items.Select(m => m.GetValue("Make", BsonNull.Value).ToNullString()).Distinct().Take(limit).ToList();
        }

        /// <summary>
        /// Exact, case-insensitive match on the description within one office; at most one item is
        /// read.
        /// </summary>
        public async Task<ItemViewModel> GetOneItemsTypeAhead(string search, long officeId, long userId, bool restrictItemsToOwner)
        {
            var filter = Builders<BsonDocument>.Filter;
            var filterDefinition = filter.Eq("CurrentOfficeId", officeId) & filter.Eq("DescriptionLC", search.ToLowerInvariant());

            if (restrictItemsToOwner)
            {
                var ownerFilter = filter.Eq("SubmittedById", userId);
                filterDefinition &= ownerFilter;
            }

            var mongoRecord = await mongoFactory.GetCollection<BsonDocument>("items")
                .Find(filterDefinition)
                .Limit(1)
                .FirstOrDefaultAsync();

            // A miss returns an empty ItemViewModel rather than null.
            return mongoRecord == null ? new ItemViewModel() : mapper.Map<ItemViewModel>(mongoRecord);
        }

        /// <summary>
        /// The item is loaded with field rules applied and without the ownership checks of
        /// GetItemViewModel.
        /// </summary>
        public async Task<ItemViewModel> ApproveDispoAuth(long itemId, long orgId)
        {
            var item = await mongoItemHandler.GetItemVm(itemId, orgId, true);
            if (item is null)
            {
                return null;
            }

            // The item's action decides the outcome: the timed approval action moves it to status
            // 8, the same value SetPendingDispoAuthApproval writes, and any other action to status
            // 7 with the approved flag set.
            var isPendingApproval = IsPendingApproval(item.DispositionAuthorizationActionId);
            // Returned unchanged by callers as the item's DispositionAuthorizationStatusId and
            // used to fetch the matching status object from the cache.
            long statusId = isPendingApproval ? 8 : 7;
            item.DispositionAuthorizationStatusId = statusId;
            item.DispositionAuthorizationStatus = dataCache.GetDispositionAuthStatus(statusId);

            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            var byId = Builders<BsonDocument>.Filter.Eq("_id", itemId);
            var mongoUpdate = Builders<BsonDocument>.Update.Set("DispositionAuthorizationStatusId", statusId);
            // The approved flag is written only when the status is not the pending one, both in
            // Mongo and in ES below.
            if (!isPendingApproval)
            {
                mongoUpdate = mongoUpdate.Set("IsDispositionAuthorizationApproved", true);
                item.IsDispositionAuthorizationApproved = true;
            }

            await mongoItems.UpdateOneAsync(byId, mongoUpdate);
            // The cached view model is invalidated after the Mongo write and before the ES update.
            await dataCache.InvalidateItemViewModel(itemId);

            var esUpdate = new Dictionary<string, object>
            {
                { "DispositionAuthorizationStatusId", statusId }
            };
            if (!isPendingApproval)
            {
                esUpdate.Add("IsDispositionAuthorizationApproved", true);
            }
            await itemEsUpdateHelper.UpdatePartialDocAsync(itemId, esUpdate);

            return item;
        }

        public async Task<ItemViewModel> RejectDispoAuth(long itemId, long orgId)
        {
            var item = await mongoItemHandler.GetItemVm(itemId, orgId, true);
            if (item is null)
            {
                return null;
            }

            // Rejection always writes status 10 and clears the approved flag, whatever the item's
            // action.
            long statusId = 10;
            item.DispositionAuthorizationStatusId = statusId;
            item.DispositionAuthorizationStatus = dataCache.GetDispositionAuthStatus(statusId);
            item.IsDispositionAuthorizationApproved = false;

            var mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            var byId = Builders<BsonDocument>.Filter.Eq("_id", itemId);
            var update = Builders<BsonDocument>.Update
                .Set("DispositionAuthorizationStatusId", statusId)
                .Set("IsDispositionAuthorizationApproved", false);

            await mongoItems.UpdateOneAsync(byId, update);
            await dataCache.InvalidateItemViewModel(itemId);

            var esUpdate = new
            {
                IsDispositionAuthorizationApproved = false,
                DispositionAuthorizationStatusId = statusId
            };
            await itemEsUpdateHelper.UpdatePartialDocAsync(itemId, esUpdate);

            return item;
        }

        public async Task<string> ApproveDispoAuthForTaskItems(List<long> itemIds, long orgId)
        {
            foreach (var itemId in itemIds)
            {
                // Items are approved one by one; the first missing id stops the loop, and items
                // approved before it keep their new status.
                var result = await ApproveDispoAuth(itemId, orgId);
                if (result is null)
                {
                    return $"Item with id {itemId} not found";
                }
            }

            return null;
        }

        /// <summary>
        /// Marks several items as pending approval; every id must exist first, so a missing one
        /// aborts before any write.
        /// </summary>
        public async Task<string> SetPendingDispoAuthApproval(List<long> itemIds, long orgId)
        {
            var items = await mongoItemHandler.GetItemsBsonByIds(itemIds.ToArray(), orgId, OrgFilterType.BothOnly, false);
            // Ids whose items were not found are listed in the error, for example "Items with ids
            // 4, 9 not found".
            var missingItemIds = itemIds.Except(items.Select(i => i["_id"].AsInt64).ToList()).ToArray();
            if (missingItemIds.Any())
            {
                return "Items with ids " + Join(", ", missingItemIds) + " not found";
            }

            // All items get status 8 in one UpdateMany, then their cache entries are invalidated
            // and ES is updated in bulk.
            long statusId = 8;
            var itemsByIds = Builders<BsonDocument>.Filter.In("_id", itemIds);
            var mongoUpdate = Builders<BsonDocument>.Update.Set("DispositionAuthorizationStatusId", statusId);
            await UpdateManyAsync(itemsByIds, mongoUpdate);
            await dataCache.InvalidateItemViewModels(itemIds);

            var esUpdate = new
            {
                DispositionAuthorizationStatusId = statusId
            };
            await itemEsUpdateHelper.UpdatePartialDocsAsync(itemIds, esUpdate);

            return null;
        }

        /// <summary>
        /// A null action is never pending approval.
        /// </summary>
        private bool IsPendingApproval(long? dispositionAuthActionId)
        {
            if (!dispositionAuthActionId.HasValue)
            {
                return false;
            }

            // The action id is resolved to its name through the data cache and compared with one
            // exact name.
            var actionName = dataCache.GetDispositionAuthAction(dispositionAuthActionId.Value);
            return actionName == "Timed Disposition Approval";
        }
    }
}
