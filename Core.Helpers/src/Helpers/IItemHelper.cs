using Core.Db.Models;
using Core.Db.Mongo;
using MongoDB.Bson;

namespace Core.Helpers.Helpers
{
    /// <summary>
    /// Item reads and history that the nested filters, transactions and tasks use.
    /// </summary>
    public interface IItemHelper
    {
        List<long> GetMongoIdsFromSqlIds(List<long> sqlItemIds);
        Task<ItemId[]> GetItemIdsFromMongoIds(List<long> mongoItemIds);
        Task<List<long>> GetItemsStatusIdsList(IEnumerable<long> itemIds, long orgId);
        Task<List<BsonDocument>> GetItemsInLocations(List<long> allLocationsMoved, long officeId);
        Task AddItemHistoryForMultipleBsonItems(List<BsonDocument> mongoItems, long userId, HistoryType historyType, long orgId);
        /// <summary>
        /// Sets the items' disposition authorization status to Pending Approval; returns null, or an
        /// error naming the ids not found, in which case nothing is changed.
        /// </summary>
        Task<string> SetPendingDispoAuthApproval(List<long> itemIds, long orgId);
    }
}
