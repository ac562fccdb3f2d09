/*
 * Reads, replaces and snapshots case documents in the Mongo cases collection. Reads and replaces
 * match both _id and OrganizationId, so a case of another organization is neither returned nor
 * overwritten. Snapshots go to a history collection the caller supplies and hold a deep copy of
 * the case with the acting user's name from the data cache.
 */
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Mongo
{
    public class MongoCaseHandler : IMongoCaseHandler
    {
        private readonly IMongoFactory mongoFactory;
        private readonly IDataCache dataCache;

        public MongoCaseHandler(IMongoFactory mongoFactory, IDataCache dataCache)
        {
            this.mongoFactory = mongoFactory;
            this.dataCache = dataCache;
        }

        private IMongoCollection<BsonDocument> Cases => mongoFactory.GetCollection<BsonDocument>("cases");

        private static FilterDefinition<BsonDocument> ByIdAndOrg(BsonValue id, long orgId) =>
            Builders<BsonDocument>.Filter.Eq("_id", id) & Builders<BsonDocument>.Filter.Eq("OrganizationId", orgId);

        public async Task<BsonDocument> GetCaseBsonById(long id, long orgId)
        {
            // Gives null when no case has that id in the organization.
            return await Cases.Find(ByIdAndOrg(id, orgId)).FirstOrDefaultAsync();
        }

        public async Task ReplaceCase(BsonDocument caseBson, long orgId)
        {
            // Takes the id from the document itself; without upsert, a filter that misses writes
            // nothing.
            await Cases.ReplaceOneAsync(ByIdAndOrg(caseBson["_id"], orgId), caseBson);
        }

        /// <summary>
        /// Writes a snapshot of the case into the given history collection. The history document
        /// has no field for the comment, so it is not stored.
        /// </summary>
        public async Task AddCaseHistory(BsonDocument caseBson, long userId, string comment, IMongoCollection<BsonDocument> history)
        {
            // The organization comes from the case document, so caseBson must carry OrganizationId
            // or the indexer throws.
            var userName = dataCache.GetUser(userId, caseBson["OrganizationId"].ToInt64());
            // A missing user name is stored as BsonNull.
            await history.InsertOneAsync(new BsonDocument
            {
                { "TimeStamp", DateTime.UtcNow },
                { "HistoryUserId", userId },
                { "HistoryUserName", (BsonValue)userName ?? BsonNull.Value },
                { "IsImportUpdated", false },
                { "Case", caseBson.DeepClone() }
            });
        }
    }
}
