using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Mongo
{
    /// <summary>
    /// Reads and writes case documents and their history in Mongo.
    /// </summary>
    public interface IMongoCaseHandler
    {
        Task<BsonDocument> GetCaseBsonById(long id, long orgId);
        Task ReplaceCase(BsonDocument caseBson, long orgId);
        Task AddCaseHistory(BsonDocument caseBson, long userId, string comment, IMongoCollection<BsonDocument> history);
    }
}
