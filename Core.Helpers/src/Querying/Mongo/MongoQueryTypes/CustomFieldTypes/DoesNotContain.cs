using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// The field does not contain the text, ignoring case.
    /// </summary>
    public class DoesNotContain : CustomMongoQueryTypeBase
    {
        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            return InFormUnlessEmpty(searchField, path => Filter.Not(Filter.Regex(path, Pattern(searchField.Model))));
        }
    }
}
