using Core.Helpers.Automapper;
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// Matches the text anywhere in the field, ignoring case. For a checkbox list, the option is
    /// ticked.
    /// </summary>
    public class Contains : CustomMongoQueryTypeBase
    {
        private readonly IDataCache _dataCache;

        public Contains(IDataCache dataCache)
        {
            _dataCache = dataCache;
        }

        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            return InFormUnlessEmpty(searchField, path => FieldType(_dataCache, searchField)?.Type == "checkboxlist"
                ? Filter.Eq(path + "." + searchField.Model, true)
                : Filter.Regex(path, Pattern(searchField.Model.ToLower())));
        }
    }
}
