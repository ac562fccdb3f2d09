/*
 * Typed collection lookup by name, for the log store.
 */
using MongoDB.Driver;

namespace Core.Db.Mongo;

public interface IMongoLogFactory
{
    IMongoCollection<TDocument> GetCollection<TDocument>(string collection);
}
