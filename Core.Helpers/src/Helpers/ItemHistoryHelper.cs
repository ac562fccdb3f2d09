/*
 * Counts the snapshots in the itemHistory Mongo collection whose embedded Item._id equals the
 * given item id.
 */
using Core.Db.Mongo;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Helpers
{
    public class ItemHistoryHelper : IItemHistoryHelper
    {
        private readonly IMongoFactory mongoFactory;

        public ItemHistoryHelper(IMongoFactory mongoFactory)
        {
            this.mongoFactory = mongoFactory;
        }

        public async Task<long> GetItemHistoryCount(long itemId)
        {
            // Only the embedded item's id is matched, so an item with no history gives 0.
            return await mongoFactory.GetCollection<BsonDocument>("itemHistory")
                .CountDocumentsAsync(Builders<BsonDocument>.Filter.Eq("Item._id", itemId));
        }
    }
}
