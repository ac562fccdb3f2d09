/*
 * Connection string and log database name for MongoDB logging.
 */
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Db.Mongo
{
    public interface IMongoLogConfig
    {
        string MongoUri { get; }

        string MongoLogDatabase { get; }
    }
}
