/*
 * Declares a contract that builds a MongoDB filter over untyped BSON documents from one search
 * form field together with the whole search view model.
 */
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.Mongo.MongoQueryTypes.StaticFieldTypes;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    public interface ICustomMongoQueryType
    {
        FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm);
    }
}
