/*
 * Matches the field's form entry whose answer is at most Model as a number; an empty Model needs
 * only the form, a whitespace Model only a value.
 */
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// The number is at most Model.
    /// </summary>
    public class LessThanOrEqualTo : CustomMongoQueryTypeBase
    {
        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            return NumberBound(searchField, (path, number) => Filter.Lte(path, number));
        }
    }
}
