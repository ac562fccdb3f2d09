/*
 * Opens the log database named in IMongoLogConfig when constructed and returns typed collections
 * from it. Unlike MongoFactory, it always opens that database, using its own client.
 */
using MongoDB.Driver;

namespace Core.Db.Mongo
{
    public class MongoLogFactory : IMongoLogFactory
    {
        private readonly IMongoLogConfig _mongoLogConfig;
        private readonly IMongoDatabase _mongoLogDb;

        public MongoLogFactory(IMongoLogConfig mongoLogConfig)
        {
            _mongoLogConfig = mongoLogConfig;
            var client = new MongoClient(_mongoLogConfig.MongoUri);
            _mongoLogDb = client.GetDatabase(_mongoLogConfig.MongoLogDatabase);
        }

        public IMongoCollection<TDocument> GetCollection<TDocument>(string collection)
        {
            return _mongoLogDb.GetCollection<TDocument>(collection);
        }
    }
}
