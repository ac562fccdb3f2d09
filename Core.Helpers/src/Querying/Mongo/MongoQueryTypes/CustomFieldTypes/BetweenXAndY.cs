using System;
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// Dates from Model days before CustomDate up to one day after it less ToModel days, as the
    /// Elasticsearch BetweenXAndY.
    /// </summary>
    public class BetweenXAndY : CustomMongoQueryTypeBase
    {
        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            return InFormUnlessEmpty(searchField, path =>
            {
                DateTime currentDate = Utc(DateTime.Parse(searchField.CustomDate));
                return Filter.Gte(path, currentDate.AddDays(-Convert.ToInt32(searchField.Model)))
                    & Filter.Lte(path, currentDate.AddDays(1 - Convert.ToInt32(searchField.ToModel)));
            });
        }
    }
}
