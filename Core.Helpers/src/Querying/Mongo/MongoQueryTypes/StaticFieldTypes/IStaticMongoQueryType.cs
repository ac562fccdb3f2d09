/*
 * Declares a contract that builds a MongoDB filter over BSON documents from a static field, the
 * search view model and a separate BsonValue supplied by the caller.
 */
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.StaticFieldTypes
{
    public interface IStaticMongoQueryType
    {
        FilterDefinition<BsonDocument> GetQuery(StaticField searchField, SearchViewModel searchVm, BsonValue fieldValue);
    }
}
