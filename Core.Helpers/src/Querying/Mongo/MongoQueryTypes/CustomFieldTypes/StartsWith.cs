/*
 * Matches the field's form entry whose answer begins with Model, ignoring case; Model is
 * regex-escaped and anchored with a caret, and an empty Model needs only the form.
 */
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// The field starts with the text, ignoring case.
    /// </summary>
    public class StartsWith : CustomMongoQueryTypeBase
    {
        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            return InFormUnlessEmpty(searchField, path => Filter.Regex(path, Pattern(searchField.Model, "^")));
        }
    }
}
