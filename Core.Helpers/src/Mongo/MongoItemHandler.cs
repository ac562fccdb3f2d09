/*
 * Reads and writes item documents in the Mongo items collection and their snapshots in
 * itemHistory. GetItemBson, GetItemsBsonByIds and ReplaceItem are narrowed by OrgFilter to the
 * creating organization, the custody organization or, for shared reads, organizations the item is
 * shared with. When field rules apply, Find projects away the fields the organization hides, and
 * documents are then mapped to ItemViewModel with AutoMapper. History writes reserve a block of
 * sequence numbers from the relational database and take location paths and user names from the
 * data cache.
 */
using AutoMapper;
using Core.Db;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.FieldsSettings;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Mongo
{
    public class MongoItemHandler : IMongoItemHandler
    {
        private readonly IMongoFactory mongoFactory;
        private readonly IMapper mapper;
        /// <summary>
        /// Opened only to reserve history sequence numbers in AddItemHistories.
        /// </summary>
        private readonly Func<TrackerContext> dbFactory;
        /// <summary>
        /// Supplies user names for history snapshots and locations for full paths.
        /// </summary>
        private readonly IDataCache dataCache;
        /// <summary>
        /// Gives the hidden fields per organization and entity type that Find excludes.
        /// </summary>
        private readonly IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper;

        public MongoItemHandler(IMongoFactory mongoFactory, IMapper mapper, Func<TrackerContext> dbFactory, IDataCache dataCache,
            IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper)
        {
            this.mongoFactory = mongoFactory;
            this.mapper = mapper;
            this.dbFactory = dbFactory;
            this.dataCache = dataCache;
            this.organizationFieldsSettingsHelper = organizationFieldsSettingsHelper;
        }

        private IMongoCollection<BsonDocument> Items => mongoFactory.GetCollection<BsonDocument>("items");

        private IMongoCollection<BsonDocument> ItemHistory => mongoFactory.GetCollection<BsonDocument>("itemHistory");

        /// <summary>
        /// BothOnly admits the creating and the custody organization, ObtainSharedResources also the
        /// organizations the item is shared with; the other types admit the creating organization.
        /// </summary>
        private static FilterDefinition<BsonDocument> OrgFilter(long orgId, OrgFilterType orgFilterType)
        {
            var filter = Builders<BsonDocument>.Filter;
            switch (orgFilterType)
            {
                case OrgFilterType.BothOnly:
                    return filter.Eq("CreatingOrgId", orgId) | filter.Eq("CustodyOrgId", orgId);
                case OrgFilterType.ObtainSharedResources:
                    // AnyEq matches when the SharedOrgIds array contains orgId.
                    return filter.Eq("CreatingOrgId", orgId) | filter.Eq("CustodyOrgId", orgId) | filter.AnyEq("SharedOrgIds", orgId);
                default:
                    // Any other value falls back to the creating organization alone, the narrowest
                    // scope here.
                    return filter.Eq("CreatingOrgId", orgId);
            }
        }

        /// <summary>
        /// Finds the documents, leaving out the fields the organization hides for items when the
        /// rules apply.
        /// </summary>
        private async Task<IFindFluent<BsonDocument, BsonDocument>> Find(FilterDefinition<BsonDocument> filter, long orgId, bool applyFieldsSettingsRules)
        {
            var find = Items.Find(filter);
            // Without rules the documents come back whole.
            return applyFieldsSettingsRules ? await WithoutHiddenFields(find, organizationFieldsSettingsHelper, FieldEntityType.Item, orgId) : find;
        }

        /// <summary>
        /// The find without the fields the organization hides for the entity type.
        /// </summary>
        internal static async Task<IFindFluent<BsonDocument, BsonDocument>> WithoutHiddenFields(IFindFluent<BsonDocument, BsonDocument> find,
            IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper, FieldEntityType fieldEntityType, long orgId)
        {
            var hiddenFields = await organizationFieldsSettingsHelper.GetHiddenFieldsAsync(fieldEntityType, orgId);
            // A null or empty list leaves the find unprojected.
            if (hiddenFields?.Count > 0)
            {
                var projection = Builders<BsonDocument>.Projection;
                // An exclusion-only projection keeps every other field, _id included.
                find = find.Project<BsonDocument>(projection.Combine(hiddenFields.Select(f => projection.Exclude(f))));
            }
            return find;
        }

        /// <summary>
        /// Location names from the root down to the location, joined with "/"; empty when the
        /// location is unknown. Locations belong to the custody organization, else the creating one.
        /// </summary>
        private string FullPath(BsonDocument item, BsonValue locationId)
        {
            // GetValue with a default avoids a throw when CustodyOrgId is absent; CreatingOrgId
            // must then exist. Example: CustodyOrgId null and CreatingOrgId 5 look locations up in
            // organization 5.
            var custodyOrgId = item.GetValue("CustodyOrgId", BsonNull.Value);
            var orgId = (custodyOrgId.IsBsonNull ? item["CreatingOrgId"] : custodyOrgId).ToInt64();
            var names = new List<string>();
            // The loop climbs by ParentId until a root with no parent, or a location the cache
            // lacks, which cuts the path short there.
            long? id = locationId.ToInt64();
            while (id.HasValue)
            {
                var location = dataCache.GetLocation(id.Value, orgId);
                if (location == null)
                    break;
                // Inserting at the front puts the root first: location 3 "C" under 2 "B" under 1
                // "A" gives [C], then [B,C], then [A,B,C], joined as "A/B/C".
                names.Insert(0, location.Name);
                id = location.ParentId;
            }
            return string.Join("/", names);
        }

        /// <summary>
        /// A missing document stays null instead of being mapped.
        /// </summary>
        private ItemViewModel Map(BsonDocument item) => item == null ? null : mapper.Map<ItemViewModel>(item);

        public async Task<ItemViewModel> GetItemVm(List<FilterDefinition<BsonDocument>> filters, long orgId)
        {
            // Unlike the id reads, this matches only items the organization created and returns
            // full documents without hiding fields.
            var filter = Builders<BsonDocument>.Filter.And(filters) & Builders<BsonDocument>.Filter.Eq("CreatingOrgId", orgId);
            // With several matches, the first the server returns is used; no sort is applied.
            return Map(await Items.Find(filter).FirstOrDefaultAsync());
        }

        public async Task<ItemViewModel> GetItemVm(long id, long orgId, bool applyFieldsSettingsRules)
        {
            // BothOnly lets items the organization holds in custody be found too.
            return Map(await GetItemBson(id, orgId, OrgFilterType.BothOnly, applyFieldsSettingsRules));
        }

        public async Task<BsonDocument> GetItemBson(long id, long orgId, OrgFilterType orgFilterType, bool applyFieldsSettingsRules = true)
        {
            var filter = Builders<BsonDocument>.Filter.Eq("_id", id) & OrgFilter(orgId, orgFilterType);
            // Find is awaited first because it may fetch the hidden fields; the result is the
            // first match, or null.
            return await (await Find(filter, orgId, applyFieldsSettingsRules)).FirstOrDefaultAsync();
        }

        public async Task<List<BsonDocument>> GetItemsBsonByIds(long[] ids, long orgId, OrgFilterType orgFilterType, bool applyFieldsSettingsRules = true)
        {
            // An empty ids array matches nothing and gives an empty list.
            var filter = Builders<BsonDocument>.Filter.In("_id", ids) & OrgFilter(orgId, orgFilterType);
            return await (await Find(filter, orgId, applyFieldsSettingsRules)).ToListAsync();
        }

        public async Task<IEnumerable<ItemViewModel>> GetItems(IEnumerable<long> ids, long orgId, bool applyFieldsSettingsRules)
        {
            var items = await GetItemsBsonByIds(ids.ToArray(), orgId, OrgFilterType.BothOnly, applyFieldsSettingsRules);
            // Order follows the server's results, not the ids; ids with no visible item are simply
            // absent.
            return items.Select(Map).ToList();
        }

        /// <summary>
        /// Finds the history entry by its organization sequence number, then returns the item as it
        /// is now.
        /// </summary>
        public ItemViewModel GetItemByUpdateHistoryNumber(long seqUpdateOrgId, long orgId)
        {
            var filter = Builders<BsonDocument>.Filter;
            // The organization check runs on the snapshot's copy of the item, so it reflects
            // creator and custody as they were when the history was written.
            var history = ItemHistory.Find(filter.Eq("SeqOrgItemHistoryId", seqUpdateOrgId)
                & (filter.Eq("Item.CreatingOrgId", orgId) | filter.Eq("Item.CustodyOrgId", orgId))).FirstOrDefault();
            if (history == null)
                return null;

            // The item is read again under BothOnly, so if the organization no longer creates or
            // holds it, null comes back even though the history matched. No fields are hidden on
            // this path.
            var item = Items.Find(filter.Eq("_id", history["Item"]["_id"]) & OrgFilter(orgId, OrgFilterType.BothOnly)).FirstOrDefault();
            return Map(item);
        }

        public async Task AddItemHistory(BsonDocument item, long userId, HistoryType historyType, long orgId)
        {
            // Wrapping the one document lets it take the same batch path as many.
            await AddItemHistories(new List<IBsonDocument> { new BsonDocumentWithFieldRules(item) }, userId, historyType, orgId);
        }

        /// <summary>
        /// Reserves one block of the organization's history sequence numbers and writes one
        /// snapshot per item, with the item's full location path as it is now.
        /// </summary>
        public async Task AddItemHistories(List<IBsonDocument> items, long userId, HistoryType historyType, long orgId)
        {
            // An empty batch returns before any sequence numbers are reserved.
            if (items.Count == 0)
                return;

            long firstHistoryId;
            using (var db = dbFactory())
            {
                // Reserves items.Count numbers in one call and uses the result as the first; item
                // i gets firstHistoryId + i. Example: three items and 41 give 41, 42, 43.
                firstHistoryId = await db.GetNextOrgItemHistoryId(orgId, items.Count);
            }
            // Looked up once for the whole batch.
            var userName = dataCache.GetUser(userId, orgId);

            var histories = items.Select((item, i) =>
            {
                // A deep copy keeps LocationFullPath out of the caller's document.
                var snapshot = item.Inner.DeepClone().AsBsonDocument;
                // Items with no LocationId, or a null one, get no path field.
                if (snapshot.TryGetValue("LocationId", out var locationId) && !locationId.IsBsonNull)
                    snapshot["LocationFullPath"] = FullPath(snapshot, locationId);
                return new BsonDocument
                {
                    { "TimeStamp", DateTime.UtcNow },
                    { "HistoryUserId", userId },
                    { "HistoryUserName", (BsonValue)userName ?? BsonNull.Value },
                    { "HistoryType", (int)historyType },
                    { "SeqOrgItemHistoryId", firstHistoryId + i },
                    { "IsImportUpdated", false },
                    { "Item", snapshot }
                };
            }).ToList();

            // TimeStamp is taken per document while the list is built, so times within one batch
            // can differ slightly.
            await ItemHistory.InsertManyAsync(histories);
        }

        /// <summary>
        /// Returns the number of matched documents, so an unchanged write still counts; 0 means the
        /// version or the organization did not match.
        /// </summary>
        public async Task<long> ReplaceItem(BsonDocument item, long orgId, string version = null)
        {
            var filter = Builders<BsonDocument>.Filter.Eq("_id", item["_id"]) & OrgFilter(orgId, OrgFilterType.BothOnly);
            // Without a version, only the id and organization guard the replace.
            if (version != null)
                filter &= Builders<BsonDocument>.Filter.Eq("Version", version);

            // Without upsert, a filter that misses inserts nothing.
            var result = await Items.ReplaceOneAsync(filter, item);
            return result.MatchedCount;
        }

        public async Task AddNoteToItem(long itemId, long noteId)
        {
            // Push appends the note id even if already present, and NotesAmount rises by one on
            // each call.
            var update = Builders<BsonDocument>.Update.Push("Notes", noteId).Inc("NotesAmount", 1);
            // Matches by _id alone, with no organization filter; an unknown id changes nothing.
            await Items.UpdateOneAsync(Builders<BsonDocument>.Filter.Eq("_id", itemId), update);
        }

        /// <summary>
        /// A checked-out item has no LocationId, so its last location is used.
        /// </summary>
        public async Task<string> GetFullLocation(long itemId)
        {
            // Reads the whole document by _id, with no organization filter or hidden-field
            // projection.
            var item = await Items.Find(Builders<BsonDocument>.Filter.Eq("_id", itemId)).FirstOrDefaultAsync();
            if (item == null)
                return string.Empty;

            // The BsonNull default treats an absent field like a null one.
            var locationId = item.GetValue("LocationId", BsonNull.Value);
            if (locationId.IsBsonNull)
                locationId = item.GetValue("LastLocationId", BsonNull.Value);
            if (locationId.IsBsonNull)
                return string.Empty;

            // The path is resolved under the custody organization, else the creating one, as
            // FullPath does.
            return FullPath(item, locationId);
        }
    }
}
