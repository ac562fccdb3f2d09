using System;
using System.Linq;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// Shared base for custom-field filters. Answers live in FormData[].Data.&lt;field name&gt;; each
    /// condition is matched inside the FormData entry of the field's form, as the Elasticsearch
    /// types match inside the form's nested query with its FormId term.
    /// </summary>
    public abstract class CustomMongoQueryTypeBase : ICustomMongoQueryType
    {
        protected static readonly FilterDefinitionBuilder<BsonDocument> Filter = Builders<BsonDocument>.Filter;

        public abstract FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm);

        /// <summary>
        /// A FormData entry of the field's form that meets the condition; no condition means any
        /// entry of the form.
        /// </summary>
        protected static FilterDefinition<BsonDocument> InForm(SearchFormField searchField, FilterDefinition<BsonDocument> condition = null)
        {
            return Filter.ElemMatch("FormData", Filter.Eq("FormId", searchField.FormId) & (condition ?? Filter.Empty));
        }

        protected static string DataPath(SearchFormField searchField) => "Data." + searchField.Name;

        /// <summary>
        /// An empty Model adds no condition (the form alone must be present), as in the
        /// Elasticsearch types; otherwise the condition is built on the field's data path.
        /// </summary>
        protected static FilterDefinition<BsonDocument> InFormUnlessEmpty(SearchFormField searchField, Func<string, FilterDefinition<BsonDocument>> condition)
        {
            return searchField.Model == string.Empty ? InForm(searchField) : InForm(searchField, condition(DataPath(searchField)));
        }

        /// <summary>
        /// A numeric bound; a whitespace Model gives no number, and NEST drops a null bound, so
        /// only a value must be present.
        /// </summary>
        protected static FilterDefinition<BsonDocument> NumberBound(SearchFormField searchField, Func<string, double, FilterDefinition<BsonDocument>> bound)
        {
            return InFormUnlessEmpty(searchField, path =>
            {
                var number = GetNumberOrNull(searchField.Model);
                return number.HasValue ? bound(path, number.Value) : Filter.Exists(path);
            });
        }

        /// <summary>
        /// Case-insensitive pattern of the literal text, after an optional anchor.
        /// </summary>
        protected static BsonRegularExpression Pattern(string text, string anchor = "")
        {
            return new BsonRegularExpression(anchor + System.Text.RegularExpressions.Regex.Escape(text), "i");
        }

        /// <summary>
        /// NEST sends dates as UTC; the driver would read an unspecified kind as local time.
        /// </summary>
        protected static DateTime Utc(DateTime date) => DateTime.SpecifyKind(date, DateTimeKind.Utc);

        /// <summary>
        /// The field's definition in the cached form, or null when the form has no such field.
        /// </summary>
        protected static CustomFormItem FieldType(IDataCache dataCache, SearchFormField searchField)
        {
            return dataCache.GetFormCustomFields(searchField.FormId).CustomFormItems.SingleOrDefault(i => i.Name == searchField.Name);
        }

        /// <summary>
        /// A whitespace Model gives no number, as in the Elasticsearch types.
        /// </summary>
        protected static double? GetNumberOrNull(string model) => CustomEsQueryTypeBase.GetNumberOrNull(model);
    }
}
