/*
 * Builds one MongoDB client from the configured URI at construction and shares it between the main
 * database and an optional log database. GetCollection returns typed collections from the main
 * database, and GetLogCollection returns them from the log database.
 */
using MongoDB.Driver;

namespace Core.Db.Mongo
{
    public class MongoFactory : IMongoFactory
    {
        private readonly IMongoConfig _mongoConfig;
        private readonly IMongoDatabase _mongoDb;
        private readonly IMongoDatabase _mongoLogDb;
        private readonly MongoClient mongoClient;

        public MongoFactory(IMongoConfig mongoConfig)
        {
            _mongoConfig = mongoConfig;
            mongoClient = new MongoClient(_mongoConfig.MongoUri);
            _mongoDb = mongoClient.GetDatabase(_mongoConfig.MongoDatabase);
            if (!string.IsNullOrWhiteSpace(_mongoConfig.MongoLogDatabase))
            {
                _mongoLogDb = mongoClient.GetDatabase(_mongoConfig.MongoLogDatabase);
            }
        }

        public IMongoCollection<TDocument> GetCollection<TDocument>(string collection)
        {
            return _mongoDb.GetCollection<TDocument>(collection);
        }
        /// <summary>
        /// This needs MongoLogDatabase to have been non-blank at construction; otherwise
        /// _mongoLogDb stays null and this call throws a NullReferenceException.
        /// </summary>
        public IMongoCollection<TDocument> GetLogCollection<TDocument>(string collection)
        {
            return _mongoLogDb.GetCollection<TDocument>(collection);
        }

        public MongoClient GetMongoClient() => mongoClient;
    }
}
