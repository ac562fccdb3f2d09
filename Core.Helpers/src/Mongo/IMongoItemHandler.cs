/*
 * Declares item access in Mongo, implemented by MongoItemHandler. Reads can be narrowed to an
 * organization and stripped of hidden fields. History snapshots are numbered per organization, and
 * replaces are guarded by organization and version.
 */
using Core.Db.Mongo;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Mongo
{
    /// <summary>
    /// Reads and writes item documents and their history in Mongo.
    /// </summary>
    public interface IMongoItemHandler
    {
        Task<ItemViewModel> GetItemVm(List<FilterDefinition<BsonDocument>> filters, long orgId);
        Task<ItemViewModel> GetItemVm(long id, long orgId, bool applyFieldsSettingsRules);
        Task<BsonDocument> GetItemBson(long id, long orgId, OrgFilterType orgFilterType, bool applyFieldsSettingsRules = true);
        Task<List<BsonDocument>> GetItemsBsonByIds(long[] ids, long orgId, OrgFilterType orgFilterType, bool applyFieldsSettingsRules = true);
        Task<IEnumerable<ItemViewModel>> GetItems(IEnumerable<long> ids, long orgId, bool applyFieldsSettingsRules);
        /// <summary>
        /// seqUpdateOrgId is the organization's history sequence number, not an item id.
        /// </summary>
        ItemViewModel GetItemByUpdateHistoryNumber(long seqUpdateOrgId, long orgId);
        Task AddItemHistory(BsonDocument item, long userId, HistoryType historyType, long orgId);
        /// <summary>
        /// Each entry's Inner document is what gets snapshotted.
        /// </summary>
        Task AddItemHistories(List<IBsonDocument> items, long userId, HistoryType historyType, long orgId);
        Task<long> ReplaceItem(BsonDocument item, long orgId, string version = null);
        Task AddNoteToItem(long itemId, long noteId);
        Task<string> GetFullLocation(long itemId);
    }
}
