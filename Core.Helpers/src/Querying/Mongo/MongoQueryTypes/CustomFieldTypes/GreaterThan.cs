/*
 * Matches the field's form entry whose answer exceeds Model as a number; an empty Model needs only
 * the form, a whitespace Model only a stored value.
 */
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// The number is greater than Model.
    /// </summary>
    public class GreaterThan : CustomMongoQueryTypeBase
    {
        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            return NumberBound(searchField, (path, number) => Filter.Gt(path, number));
        }
    }
}
