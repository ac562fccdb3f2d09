// Stand-in for Core.Db.Mongo.MongoFactory: hands out in-memory collections, so the tests
// run without a MongoDB server. Each factory keeps one store per collection name for the main database and
// another for the log database; every call for the same name sees the same documents, whatever TDocument is.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Core.Db.Mongo;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Stubs.Mongo
{
    public class InMemoryMongoFactory : IMongoFactory
    {
        // Never connected: it only answers settings questions (the driver's LINQ reads them from the client).
        private static readonly Lazy<MongoClient> UnconnectedClient = new Lazy<MongoClient>(() => new MongoClient("mongodb://127.0.0.1:1"));
        private readonly ConcurrentDictionary<string, List<BsonDocument>> _main = new ConcurrentDictionary<string, List<BsonDocument>>();
        private readonly ConcurrentDictionary<string, List<BsonDocument>> _log = new ConcurrentDictionary<string, List<BsonDocument>>();

        public static MongoClient Client => UnconnectedClient.Value;

        public IMongoCollection<TDocument> GetCollection<TDocument>(string collection)
            => new InMemoryMongoCollection<TDocument>(collection, _main.GetOrAdd(collection, _ => new List<BsonDocument>()), "main");

        public IMongoCollection<TDocument> GetLogCollection<TDocument>(string collection)
            => new InMemoryMongoCollection<TDocument>(collection, _log.GetOrAdd(collection, _ => new List<BsonDocument>()), "log");

        public MongoClient GetMongoClient() => Client;
    }
}
