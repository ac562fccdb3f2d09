/*
 * Builds an equality filter on the static field's name with the value the caller already
 * converted; no case folding or escaping is done here.
 */
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.StaticFieldTypes
{
    /// <summary>
    /// The stored value equals the converted value.
    /// </summary>
    public class Is : IStaticMongoQueryType
    {
        public FilterDefinition<BsonDocument> GetQuery(StaticField searchField, SearchViewModel searchVm, BsonValue fieldValue)
        {
            return Builders<BsonDocument>.Filter.Eq(searchField.FieldName, fieldValue);
        }
    }
}
