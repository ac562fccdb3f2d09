using System;
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// Dates at or before one day after the date in ToModel less Model days.
    /// </summary>
    public class OlderThanX : CustomMongoQueryTypeBase
    {
        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            return InFormUnlessEmpty(searchField, path =>
                Filter.Lte(path, Utc(DateTime.Parse(searchField.ToModel)).AddDays(1 - Convert.ToInt32(searchField.Model))));
        }
    }
}
