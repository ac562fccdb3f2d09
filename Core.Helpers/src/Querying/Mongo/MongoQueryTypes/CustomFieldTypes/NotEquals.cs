using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// The negation of Equals; for a checkbox list the option's flag must be false.
    /// </summary>
    public class NotEquals : Equals
    {
        public NotEquals(IDataCache dataCache) : base(dataCache)
        {
        }

        protected override FilterDefinition<BsonDocument> Condition(CustomFormItem fieldType, SearchFormField searchField)
        {
            return fieldType.Type == "checkboxlist"
                ? Filter.Eq(DataPath(searchField) + "." + searchField.Model, false)
                : Filter.Not(base.Condition(fieldType, searchField));
        }
    }
}
