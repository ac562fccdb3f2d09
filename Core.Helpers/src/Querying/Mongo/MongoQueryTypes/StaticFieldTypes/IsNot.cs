using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.StaticFieldTypes
{
    /// <summary>
    /// The stored value differs from the converted value. An empty value (a field without Model)
    /// asks for a field that has a value; with hideFromList it keeps only records without one, as
    /// the Elasticsearch IsNot does.
    /// </summary>
    public class IsNot : IStaticMongoQueryType
    {
        private readonly bool _hideFromList;

        public IsNot(bool hideFromList)
        {
            _hideFromList = hideFromList;
        }

        public FilterDefinition<BsonDocument> GetQuery(StaticField searchField, SearchViewModel searchVm, BsonValue fieldValue)
        {
            var builder = Builders<BsonDocument>.Filter;
            if (fieldValue == BsonString.Empty)
            {
                return _hideFromList
                    ? builder.Eq(searchField.FieldName, BsonNull.Value)
                    : builder.Exists(searchField.FieldName) & builder.Ne(searchField.FieldName, BsonNull.Value);
            }

            return builder.Ne(searchField.FieldName, fieldValue);
        }
    }
}
