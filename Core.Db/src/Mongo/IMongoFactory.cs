/*
 * Hands out typed MongoDB collections from the main or log database, plus the client.
 */
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Db.Mongo
{
    public interface IMongoFactory
    {
        IMongoCollection<TDocument> GetCollection<TDocument>(string collection);
        IMongoCollection<TDocument> GetLogCollection<TDocument>(string collection);
        MongoClient GetMongoClient();
    }
}
