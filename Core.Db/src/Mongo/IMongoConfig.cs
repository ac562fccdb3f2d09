/*
 * MongoDB connection string with main and log database names.
 */
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Db.Mongo
{
    public interface IMongoConfig
    {
        string MongoUri { get; }
        string MongoDatabase { get; }

        string MongoLogDatabase { get; }
    }
}
