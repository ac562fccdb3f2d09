using System;
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// Dates at or after Model days before the date in ToModel.
    /// </summary>
    public class NewerThanX : CustomMongoQueryTypeBase
    {
        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            return InFormUnlessEmpty(searchField, path =>
                Filter.Gte(path, Utc(DateTime.Parse(searchField.ToModel)).AddDays(-Convert.ToInt32(searchField.Model))));
        }
    }
}
