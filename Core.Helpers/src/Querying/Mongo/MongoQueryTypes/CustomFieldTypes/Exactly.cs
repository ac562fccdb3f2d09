/*
 * Builds an exact-match filter on a custom form answer inside the field's form entry: a date field
 * compares against Model read as a UTC date, any other against Model as a number.
 */
using System;
using Core.Helpers.Automapper;
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// The date or number equals Model.
    /// </summary>
    public class Exactly : CustomMongoQueryTypeBase
    {
        private readonly IDataCache _dataCache;

        public Exactly(IDataCache dataCache)
        {
            _dataCache = dataCache;
        }

        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            // A field missing from the cached form gives a null type and takes the numeric branch,
            // as does every non-date type.
            return InFormUnlessEmpty(searchField, path => FieldType(_dataCache, searchField)?.Type == "date"
                ? Filter.Eq(path, Utc(Convert.ToDateTime(searchField.Model)))
                : Filter.Eq(path, GetNumberOrNull(searchField.Model)));
        }
    }
}
