using System;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// Exact match whose shape depends on the field type. Option-based types compare the stored
    /// option Value; a checkbox list stores one flag per option Value.
    /// </summary>
    public class Equals : CustomMongoQueryTypeBase
    {
        private readonly IDataCache _dataCache;

        public Equals(IDataCache dataCache)
        {
            _dataCache = dataCache;
        }

        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            // Null, empty and whitespace Models are all skipped, as in the Elasticsearch Equals.
            if (string.IsNullOrWhiteSpace(searchField.Model)) return InForm(searchField);

            var fieldType = FieldType(_dataCache, searchField);
            return fieldType == null ? InForm(searchField) : InForm(searchField, Condition(fieldType, searchField));
        }

        protected virtual FilterDefinition<BsonDocument> Condition(CustomFormItem fieldType, SearchFormField searchField)
        {
            var path = DataPath(searchField);
            switch (fieldType.Type)
            {
                case "number":
                    return Filter.Eq(path, GetNumberOrNull(searchField.Model).Value);
                case "checkbox":
                    return Filter.Eq(path, Convert.ToBoolean(searchField.Model));
                case "checkboxlist":
                    return Filter.Eq(path + "." + searchField.Model, true);
                case "selectlist":
                case "radiobuttonlist":
                case "dropdowntypeahead":
                    return Filter.Eq(path, searchField.Model);
                default:
                    // Any other field type gets a phrase match on the raw Model text.
                    return Filter.Regex(path, Pattern(searchField.Model));
            }
        }
    }
}
